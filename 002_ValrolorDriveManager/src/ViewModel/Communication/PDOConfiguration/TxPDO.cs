namespace Valrolor.DriveManager.ViewModel.Communication.PDOConfiguration
{
  using Valrolor.DriveManager.Model;
  using System;

  public class TxPDO : PDO
  {
    /// <summary>Initializes a new instance of the <see cref="TxPDO"/> class.</summary>
    /// <param name="axis">The axis.</param>
    /// <param name="mapObjIndex">Index of the map object.</param>
    /// <param name="pdoIndex">PDO index. WARNING THIS OBJECT IS CHANGED INTERNALLY</param>
    public TxPDO(DriveAxis axis, int mapObjIndex, byte pdoIndex)
        : base(axis)
    {
      this.OdAxis = axis;
      _ = axis.OD.findObject(mapObjIndex, 0).ID;
      pdoIndex++;
      this.AddProperty("PDOContent", axis.OD.findObject(mapObjIndex, pdoIndex).ID);
    }

    public TxPDO(DriveAxis axis1, int mapObjIndex, byte pdoIndex, DriveAxis axis2)
      : base(axis1)
    {
      this.OdAxis = axis2;
      _ = axis1.OD.findObject(mapObjIndex, 0).ID;
      pdoIndex++;
      this.AddProperty("PDOContent", axis1.OD.findObject(mapObjIndex, pdoIndex).ID);
    }
  }
}
