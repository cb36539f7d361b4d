/*
 * Holds one vehicle entry: its name, value, texture names, salvage value, state, ownable flag and
 * model hash. The constructor sets every field except DamagedValue, which starts at 0 until
 * something else assigns it.
 */
using GTA;
namespace TheGoochGarage.GarageBusiness
{
    public class VehicleComputerData
    {
        public string Name;
        public int Value;
        public string Txn;
        public string Txd;
        public int DamagedValue = 0;
        public int SalvageValue;
        public BusinessComputerScaleform.SetVehicleState State;
        public bool Ownable;
        public VehicleHash vehicleHash;


        public VehicleComputerData(string name, int value, string txn, string txd, int salvageValue, BusinessComputerScaleform.SetVehicleState state, bool ownable, VehicleHash vehiclehash)
        {
            Name = name;
            Value = value;
            Txn = txn;
            Txd = txd;
            SalvageValue = salvageValue;
            State = state;
            Ownable = ownable;
            vehicleHash = vehiclehash;


        }
    }  
}
