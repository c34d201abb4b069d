/*
 * Plain internal data holder for one motor's parameters: identity strings, pole count, electrical
 * values, speed limits, torque constant, two thermal resistance and capacitance pairs, and brake
 * timings. Each property only reads or writes its private field, with no validation, unit
 * conversion or link between values. Family and Id start as null and every numeric field starts at
 * zero until set.
 */
using System;

namespace Valrolor.DriveManager.Model
{
    class motor
    {
        private string family = null;
        public string Family
        {
            get { return family; }
            set { family = value; }
        }
        private string id = null;
        public string Id
        {
            get { return id; }
            set { id = value; }
        }
        /// <summary>
        /// An unsigned 16-bit field, so negative values cannot be stored; it is kept under this
        /// name as is.
        /// </summary>
        private ushort poliMotor;
        public ushort PoliMotor
        {
            get { return poliMotor; }
            set { poliMotor = value; }
        }
        private float inductance;
        public float Inductance
        {
            get { return inductance; }
            set { inductance = value; }
        }
        private float resistance;
        public float Resistance
        {
            get { return resistance; }
            set { resistance = value; }
        }
        private float maximumCurrent;
        public float MaximumCurrent
        {
            get { return maximumCurrent; }
            set { maximumCurrent = value; }
        }
        /// <summary>
        /// VBus, MaximumSpeed and RatedSpeed are unsigned 16-bit integers, so they hold whole
        /// numbers from 0 to 65535. Fractional values have to be rounded by the caller before
        /// assignment.
        /// </summary>
        private UInt16 vBus;
        public UInt16 VBus
        {
            get { return vBus; }
            set { vBus = value; }
        }
        private float thermalResistance;
        public float ThermalResistance
        {
            get { return thermalResistance; }
            set { thermalResistance = value; }
        }
        private UInt16 maximumSpeed;
        public UInt16 MaximumSpeed
        {
            get { return maximumSpeed; }
            set { maximumSpeed = value; }
        }
        private ushort ratedSpeed;
        public ushort RatedSpeed
        {
            get { return ratedSpeed; }
            set { ratedSpeed = value; }
        }
        private float ratedCurrent;
        public float RatedCurrent
        {
            get { return ratedCurrent; }
            set { ratedCurrent = value; }
        }
        private float ironPowerLoss;
        public float IronPowerLoss
        {
            get { return ironPowerLoss; }
            set { ironPowerLoss = value; }
        }
        /// <summary>
        /// The two resistance and capacitance pairs are stored separately; nothing in this class
        /// requires that both pairs be set or relates one to the other.
        /// </summary>
        private float motorThermalResistance1;
        public float MotorThermalResistance1
        {
            get { return motorThermalResistance1; }
            set { motorThermalResistance1 = value; }
        }
        private float motorThermalCapacitance1;
        public float MotorThermalCapacitance1
        {
            get { return motorThermalCapacitance1; }
            set { motorThermalCapacitance1 = value; }
        }
        private float motorThermalResistance2;
        public float MotorThermalResistance2
        {
            get { return motorThermalResistance2; }
            set { motorThermalResistance2 = value; }
        }
        private float motorThermalCapacitance2;
        public float MotorThermalCapacitance2
        {
            get { return motorThermalCapacitance2; }
            set { motorThermalCapacitance2 = value; }
        }
        private float kt;
        public float Kt
        {
            get { return kt; }
            set { kt = value; }
        }
        /// <summary>
        /// Brake opening and closing times are signed 16-bit values, so negative numbers are
        /// accepted as they are.
        /// </summary>
        private short brakeOpeningTime;
        public short BrakeOpeningTime
        {
            get { return brakeOpeningTime; }
            set { brakeOpeningTime = value; }
        }
        private short brakeClosingTime;
        public short BrakeClosingTime
        {
            get { return brakeClosingTime; }
            set { brakeClosingTime = value; }
        }


    }
}
