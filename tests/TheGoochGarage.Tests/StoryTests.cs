using System.IO;
using GTA;
using TheGoochGarage.GarageBusiness;
using TheGoochGarage.GarageHeist;
using Xunit;

namespace TheGoochGarage.Tests
{
    public class StoryTests
    {
        [Fact]
        public void StartWithoutSaveCreatesItAndBeginsTheIntro()
        {
            using (Play play = new Play())
            {
                Assert.True(File.Exists(Play.SavePath(play.Folder)));
                play.Frames(3);
                Assert.Equal(0, Story.StoryProgress);
                Assert.NotNull(Story.ActiveMission);
            }
        }

        [Fact]
        public void StartWithSaveRestoresStoryBusinessAndHeist()
        {
            MainSaveData save = new MainSaveData { StoryProgress = 3, BusinessOwned = true, BusinessTutComplete = true, Prep2 = true };
            using (new Play(save))
            {
                Assert.Equal(3, Story.StoryProgress);
                Assert.True(GarageBusinessControl.BusinessOwned);
                Assert.True(GarageBusinessControl.BusinessTutComplete);
                Assert.False(HeistTable.Prep1);
                Assert.True(HeistTable.Prep2);
            }
        }
    }
}
