using GTA;
using GTA.Native;

namespace CruelMasterMC.Common.CGraphic
{
    /// <summary>The big-message shard (a mission's title and line, or its failure): shown by Shard_In, which
    /// blocks while the shard is on screen and frees the movie afterwards.</summary>
    public class MissionShard
    {
        /// <summary>How long the shard stays before it animates out (ms).</summary>
        private const int ShowTime = 4000;

        /// <summary>The movie's handle; 0 once freed.</summary>
        public int scaleID;

        private readonly bool bigMessage;

        /// <param name="bigMessage">true: the centred MP_BIG_MESSAGE_FREEMODE shard; false: the MIDSIZED_MESSAGE shard</param>
        public MissionShard(bool bigMessage = true)
        {
            this.bigMessage = bigMessage;
            scaleID = Scaleforms.RequestScaleformMovie(bigMessage ? "MP_BIG_MESSAGE_FREEMODE" : "MIDSIZED_MESSAGE");
        }

        /// <summary>Shows the shard with a title and a message, waits while it is on screen, animates it out
        /// (bgColour = HUD colour of the shard, animOutTime in seconds) and frees the movie.</summary>
        public void Shard_In(string title, string message, int bgColour = 0, float animOutTime = 0.3f)
        {
            if (scaleID == 0)
            {
                scaleID = Scaleforms.RequestScaleformMovie(bigMessage ? "MP_BIG_MESSAGE_FREEMODE" : "MIDSIZED_MESSAGE");
            }

            if (bigMessage)
            {
                Scaleforms.CallFunction(scaleID, "SHOW_SHARD_CENTERED_MP_MESSAGE", title, message, bgColour);
            }
            else
            {
                Scaleforms.CallFunction(scaleID, "SHOW_SHARD_MIDSIZED_MESSAGE", title, message, bgColour, false, false);
            }
            Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "CHECKPOINT_PERFECT", "HUD_MINI_GAME_SOUNDSET", true);

            Draw(ShowTime);
            Scaleforms.CallFunction(scaleID, "SHARD_ANIM_OUT", bgColour, animOutTime);
            Draw((int)(animOutTime * 1000f) + 500);

            Cleanup();
        }

        /// <summary>Draws the movie fullscreen every frame for a time (ms).</summary>
        private void Draw(int time)
        {
            int end = Game.GameTime + time;
            while (Game.GameTime < end && scaleID != 0)
            {
                Scaleforms.DrawScaleformMovieFullscreen(scaleID, 255, 255, 255, 255);
                Script.Wait(0);
            }
        }

        /// <summary>Frees the movie if it is still held.</summary>
        public void Cleanup()
        {
            if (scaleID != 0)
            {
                DeleteScaleformID();
            }
        }

        /// <summary>Marks the movie as no longer needed and sets scaleID to 0.</summary>
        public void DeleteScaleformID()
        {
            Scaleforms.SetScaleformMovieAsNoLongerNeeded(scaleID);
            scaleID = 0;
        }
    }
}
