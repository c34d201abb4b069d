namespace Valrolor.DriveManager.ViewModel.Communication.PDOConfiguration
{
  using Valrolor.DriveManager.Model;
  using System;

  public class RxPDO : PDO
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="RxPDO"/> class.
    /// </summary>
    /// <param name="axis">The axis.</param>
    /// <param name="mapObjIndex">Index of the map object.</param>
    /// <param name="pdoIndex">PDO Index. WARNING THIS OBJECT IS CHANGED INTERNALLY</param>
    public RxPDO(DriveAxis axis, int mapObjIndex, byte pdoIndex)
        : base(axis)
    {
      this.OdAxis = axis;
      _ = axis.OD.findObject(mapObjIndex, 0).ID;
      pdoIndex++;
      this.AddProperty("PDOContent", axis.OD.findObject(mapObjIndex, pdoIndex).ID);
    }

    public RxPDO(DriveAxis axis1, int mapObjIndex, byte pdoIndex, DriveAxis axis2)
      : base(axis1)
    {
      this.OdAxis = axis2;
      _ = axis1.OD.findObject(mapObjIndex, 0).ID;
      pdoIndex++;
      this.AddProperty("PDOContent", axis1.OD.findObject(mapObjIndex, pdoIndex).ID);
    }
  }
}
