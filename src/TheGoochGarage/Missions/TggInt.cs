using GTA;
using GTA.Math;
using GTA.UI;
using CruelMasterMC.Common.CGraphic;
using static CruelMasterMC.Common.CGraphic.HudHandler;

namespace TheGoochGarage.Missions
{
    /// <summary>
    /// Intro mission (story stage 0), run as a state machine on MissionCase: 0 intro shard,
    /// 1 travel to the garage for sale. It completes once the player reaches the garage, where
    /// PurchaseBusiness takes over.
    /// </summary>
    public class TggInt : Mission
    {
        public Blip missionBlip = null;
        public int MissionCase = 0;
        public MissionShard missionShard = null;

        private static readonly Vector3 GarageForSale = new Vector3(-1290.918f, -797.0515f, 17.59364f);

        public override void StartMission()
        {
            base.StartMission();
        }

        public override void UpdateMission()
        {
            base.UpdateMission();
            switch (MissionCase)
            {
                case 0:
                    missionShard = new MissionShard(false);
                    missionShard.Shard_In("THE GOOCH GARAGE", "A garage is up for sale.", 0, 0.3f);
                    missionShard = null;
                    MissionCase = 1;
                    break;
                case 1:
                    if (missionBlip == null)
                    {
                        missionBlip = CreateMissionBlip(GarageForSale, BlipSprite.Standard, BlipColor.Yellow);
                    }
                    else
                    {
                        Screen.ShowSubtitle("Go to the ~y~garage for sale.~w~", 2500);
                        // The seller appears within 150 m of the garage, so the intro ends well
                        // inside that range.
                        if (Game.Player.Character.Position.DistanceTo(GarageForSale) < 50f)
                        {
                            EndMission(true);
                        }
                    }
                    break;
            }
        }

        public override void EndMission(bool complete)
        {
            MissionCleanup();
            Complete = complete;
            base.EndMission(complete);
        }

        public void MissionCleanup()
        {
            if (missionShard != null)
            {
                if (missionShard.scaleID != 0)
                {
                    missionShard.DeleteScaleformID();
                }
                missionShard = null;
            }
            if (missionBlip != null)
            {
                missionBlip.Delete();
                missionBlip = null;
                CLEAR_GPS_ROUTE();
            }
        }
    }
}
