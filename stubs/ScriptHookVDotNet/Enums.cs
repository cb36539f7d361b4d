// Stand-in for the game's script-hook API: the GTA enums the mod and its helper library name.
// Model/weapon values are the game's name hashes (joaat); others are the game's numbers or only distinct.
using System;

namespace GTA
{
    [Flags]
    public enum AnimationFlags
    {
        Loop = 1,
        StayInEndFrame = 2,
        ForceStart = 131072,
    }

    public enum AudioFlags
    {
        DisableFlightMusic = 14,
        LoadMPData = 25,
        PoliceScannerDisabled = 29,
        WantedMusicDisabled = 33,
    }

    public enum BlipColor
    {
        White = 0,
        Red = 1,
        Green = 2,
        Blue = 3,
        Yellow = 5,
        Golf = 54,
    }

    public enum BlipDisplayType
    {
        Default = 2,
        MiniMapOnly = 5,
        BothMapSelectable = 6,
        BothMapNoSelectable = 8,
        WhenZoomedMap = 9,
    }

    public enum BlipSprite
    {
        Standard = 1,
        Garage = 50,
        Enemy = 270,
        Crate = 306,
        GarageForSale = 369,
        GangVehicle = 225,
        GangVehicle2 = 229,
        GetawayCar = 326,
        Getaway = 315,
        ChopShop = 446,
        GunCar = 426,
        Container = 677,
        Chest = 587,
        Laptop = 521,
        Storage = 473,
        GoGarage = 357,
        MpDollarFlashing = 431,
        MpWeb = 498,
        Randomizer = 766,
        SatelliteModeArena = 723,
    }

    /// <summary>
    /// Only three bones are named here, unlike ScriptHookVDotNet's full list; which one is asked
    /// for changes nothing, as each PedBone is at its ped.
    /// </summary>
    public enum Bone
    {
        IK_Head = 12844,
        PHRightHand = 6286,
        PH_R_Hand = 28422,
    }

    public enum CameraShake
    {
        None = -1,
        Hand = 0,
        LargeExplosion = 3,
    }

    public enum Control
    {
        NextCamera = 0,
        LookLeftRight = 1,
        LookUpDown = 2,
        Sprint = 21,
        Jump = 22,
        Enter = 23,
        Attack = 24,
        Aim = 25,
        LookBehind = 26,
        Phone = 27,
        MoveLeftRight = 30,
        MoveUpDown = 31,
        MoveUpOnly = 32,
        MoveDownOnly = 33,
        MoveLeftOnly = 34,
        MoveRightOnly = 35,
        Duck = 36,
        SelectWeapon = 37,
        Pickup = 38,
        Cover = 44,
        Reload = 45,
        Talk = 46,
        Detonate = 47,
        Context = 51,
        ContextSecondary = 52,
        VehicleAccelerate = 71,
        VehicleBrake = 72,
        VehicleExit = 75,
        VehicleHorn = 86,
        MeleeAttackLight = 140,
        MeleeAttackHeavy = 141,
        MeleeAttackAlternate = 142,
        PhoneUp = 172,
        PhoneDown = 173,
        PhoneLeft = 174,
        PhoneRight = 175,
        PhoneSelect = 176,
        PhoneCancel = 177,
        FrontendDown = 187,
        FrontendUp = 188,
        FrontendLeft = 189,
        FrontendRight = 190,
        FrontendRdown = 191,
        FrontendRup = 192,
        FrontendRleft = 193,
        FrontendRright = 194,
        FrontendPause = 199,
        FrontendPauseAlternate = 200,
        FrontendAccept = 201,
        FrontendCancel = 202,
        FrontendX = 203,
        FrontendY = 204,
        FrontendLb = 205,
        FrontendRb = 206,
        CursorAccept = 237,
        CursorCancel = 238,
        CursorX = 239,
        CursorY = 240,
        CursorScrollUp = 241,
        CursorScrollDown = 242,
        RappelJump = 258,
        RappelLongJump = 259,
        RappelSmashWindow = 260,
    }

    [Flags]
    public enum DrivingStyle
    {
        Normal = 786603,
        AvoidTrafficExtremely = 6,
    }

    [Flags]
    public enum EnterVehicleFlags
    {
        None = 0,
    }

    public enum FiringPattern : uint
    {
        BurstFire = 0xD6FF6D61,
        SingleShot = 0x5D60E4E0,
    }

    public enum ForceType
    {
        MinForce2 = 2,
        MaxForceRot2 = 3,
    }

    public enum Gender
    {
        Male,
        Female,
    }

    [Flags]
    public enum LeaveVehicleFlags
    {
        None = 0,
    }

    public enum MarkerType
    {
        VerticalCylinder = 1,
    }

    /// <summary>
    /// Declared over long here, so hash values stay positive until Model narrows them; in
    /// ScriptHookVDotNet PedHash is over uint.
    /// </summary>
    public enum PedHash : long
    {
        Michael = 0x0D7114C9,
        Franklin = 0x9B22DBAF,
        Trevor = 0x9B810FA2,
        Blackops01SMY = 0xB3F3EE34,
        CiaSec01SMM = 0x625D6958,
        FreemodeFemale01 = 0x9C9EFFD8,
        FreemodeMale01 = 0x705E61F2,
        GarbageSMY = 0xEE75A00F,
        MexGang01GMY = 0xBDDD5546,
        Movspace01SMM = 0xE7B31432,
        ReporterDlc = 0x67256483,
    }

    public enum PickupType : uint
    {
        CustomScript = 0x2C014CA6,
    }

    public enum VehicleColor
    {
        MetallicBlack = 0,
        MetallicBlazeRed = 30,
        EpsilonBlue = 157,
    }

    public enum VehicleDoorIndex
    {
        FrontLeftDoor = 0,
        BackLeftDoor = 2,
        BackRightDoor = 3,
        Hood = 4,
        Trunk = 5,
    }

    public enum VehicleHash : uint
    {
        Adder = 0xB779A091,
        Brickade2 = 0xA2073353,
        Police4 = 0x8A63C7B9,
        Pounder2 = 0x6290F15B,
        SuperD = 0x42F2ED16,
        Trash2 = 0xB527915C,
    }

    public enum VehicleLockStatus
    {
        Unlocked = 1,
        Locked = 2,
        LockedForPlayer = 3,
        CanBeBrokenInto = 7,
    }

    /// <summary>
    /// ScriptHookVDotNet's VehicleSeat also names seats such as Passenger (0) and Any; only these
    /// five are defined here.
    /// </summary>
    public enum VehicleSeat
    {
        Driver = -1,
        LeftRear = 1,
        RightRear = 2,
        ExtraSeat1 = 3,
        ExtraSeat2 = 4,
    }

    public enum WeaponHash : uint
    {
        Unarmed = 0xA2719263,
        APPistol = 0x22D8FE39,
        AssaultRifle = 0xBFEFFF6D,
        AssaultShotgun = 0xE284C527,
        CarbineRifle = 0x83BF0278,
        CombatShotgun = 0x05A96BA4,
        HeavyRifle = 0xC78D71B4,
        MachinePistol = 0xDB1AA450,
        MicroSMG = 0x13532244,
        MilitaryRifle = 0x9D1F17E6,
        Pistol = 0x1B06D571,
        PistolXM3 = 0x1BC4FDB9,
        PumpShotgun = 0x1D073A89,
        SpecialCarbineMk2 = 0x969C3D67,
    }
}

namespace GTA.NaturalMotion
{
    /// <summary>Placeholder: the mod imports this namespace but uses none of its types.</summary>
    internal static class NaturalMotionPlaceholder { }
}
