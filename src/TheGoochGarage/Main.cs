using System;
using GTA;
using TheGoochGarage.GarageBusiness;

namespace TheGoochGarage
{
    /// <summary>
    /// The start of the mod. It loads scripts\TGGAssets\SaveData.xml, or makes and saves a fresh
    /// one when there is none, hands the saved story, business and heist state to their owners and
    /// then sets ContinueTGG, which Story and GarageBusinessControl wait for. Each tick it also
    /// puts back a player who died while a mission had switched the game's respawn off.
    /// </summary>
    public class Main : Script
    {
        public static bool ContinueTGG = false;

        public Main()
        {
            DataSaver saveData = DataSaver.GetMainSaveData("TGGAssets", "SaveData");
            if (saveData == null || saveData.SaveData.Count == 0)
            {
                saveData = DataSaver.CreateFreshSaveData("TGGAssets", "SaveData");
                DataSaver.Save(saveData, "TGGAssets", "SaveData");
            }
            MainSaveData save = saveData.SaveData[0];
            Story.StoryProgress = save.StoryProgress;
            GarageBusinessControl.BusinessOwned = save.BusinessOwned;
            GarageBusinessControl.BusinessTutComplete = save.BusinessTutComplete;
            GarageHeist.HeistTable.Prep1 = save.Prep1;
            GarageHeist.HeistTable.Prep2 = save.Prep2;
            GarageHeist.HeistTable.Prep3 = save.Prep3;
            ContinueTGG = true;

            Tick += OnTick;
        }

        public static void OnTick(object sender, EventArgs e)
        {
            if (ContinueTGG)
            {
                Respawn.Control();
            }
        }
    }
}
