using System.Collections.Generic;
using CruelMasterMC.Common.CStreaming;
using GTA;
using GTA.Native;

namespace CruelMasterMC.Common.CDEBUG
{
    /// <summary>Development helpers: the debug switch and on-screen debug text, model loading, the game's name hash and a few fixed tables.</summary>
    public static class GTA5DEBUG
    {
        /// <summary>Debug mode: when on, callers show extra information (money, menu selections). Off in normal play.</summary>
        public static bool GTADEBUG = false;

        /// <summary>The capital letters A-Z, one string each.</summary>
        public static List<string> Letter = new List<string>
        {
            "A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M",
            "N", "O", "P", "Q", "R", "S", "T", "U", "V", "W", "X", "Y", "Z",
        };

        /// <summary>The digits 0-9, one string each.</summary>
        public static List<string> Number = new List<string> { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9" };

        /// <summary>The game's name hash: Jenkins one-at-a-time over the lower-cased name.</summary>
        public static Hash joaat(string name)
        {
            uint h = 0;
            foreach (char c in name.ToLowerInvariant())
            {
                h += (byte)c;
                h += h << 10;
                h ^= h >> 6;
            }
            h += h << 3;
            h ^= h >> 11;
            h += h << 15;
            return (Hash)(ulong)h;
        }

        /// <summary>Requests a model by hash and waits (up to 5 s of game time) until it has loaded.</summary>
        public static Model RequestModel(int hash)
        {
            Streamings.LoadModel(hash);
            return new Model(hash);
        }

        /// <summary>Requests a model by name and waits (up to 5 s of game time) until it has loaded.</summary>
        public static Model RequestModel(string name) => RequestModel(Shared.Id(joaat(name)));

        /// <summary>Shows a number (e.g. the selected item of a screen) as debug text in the top-left corner this frame.</summary>
        public static void DisplayUiTextPromptDebug(int value)
        {
            Function.Call(Hash.SET_TEXT_SCALE, 0.4f, 0.4f);
            Function.Call(Hash.SET_TEXT_COLOUR, 255, 255, 255, 255);
            Function.Call(Hash.BEGIN_TEXT_COMMAND_DISPLAY_TEXT, "STRING");
            Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, "DEBUG: " + value);
            Function.Call(Hash.END_TEXT_COMMAND_DISPLAY_TEXT, 0.02f, 0.02f, 0);
        }

        /// <summary>Dresses a freemode male ped as the maker's own character: fixed face, clothes and no props.</summary>
        public static void GetCruelOutfit(Ped ped)
        {
            Function.Call(Hash.SET_PED_HEAD_BLEND_DATA, ped.Handle, 4, 4, 0, 4, 4, 0, 1f, 1f, 0f, false);
            // Component slot -> drawable, texture (slots 0 face .. 11 torso).
            int[,] clothes =
            {
                { 0, 0 }, { 0, 0 }, { 19, 0 }, { 4, 0 }, { 24, 0 }, { 0, 0 },
                { 10, 0 }, { 0, 0 }, { 15, 0 }, { 0, 0 }, { 0, 0 }, { 4, 0 },
            };
            for (int slot = 0; slot < 12; slot++)
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, ped.Handle, slot, clothes[slot, 0], clothes[slot, 1], 0);
            Function.Call(Hash.CLEAR_ALL_PED_PROPS, ped.Handle);
        }
    }
}
