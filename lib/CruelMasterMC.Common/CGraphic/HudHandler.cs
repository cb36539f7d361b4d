using System.Collections.Generic;
using System.Drawing;
using GTA;
using GTA.Math;
using GTA.Native;

namespace CruelMasterMC.Common.CGraphic
{
    /// <summary>HUD helpers: help text, subtitles, feed notifications, on-screen text and sprites, markers,
    /// blips and the GPS route, the radar and the pause menu.</summary>
    public static class HudHandler
    {
        /// <summary>The last blip given a GPS route by CreateMissionBlip; CLEAR_GPS_ROUTE switches that route off.</summary>
        private static Blip routeBlip;

        // ---- text building ----

        /// <summary>Splits text into the 99-character pieces a text component can hold.</summary>
        private static List<string> Chunks(IEnumerable<string> parts)
        {
            var list = new List<string>();
            foreach (string part in parts)
            {
                string s = part ?? "";
                for (int i = 0; i < s.Length; i += 99)
                {
                    list.Add(s.Substring(i, System.Math.Min(99, s.Length - i)));
                }
            }
            return list;
        }

        /// <summary>The label to begin a text command with: one plain component, or the multi-component label.</summary>
        private static string LabelFor(List<string> chunks) => chunks.Count > 1 ? "CELL_EMAIL_BCON" : "STRING";

        private static void AddComponents(List<string> chunks)
        {
            foreach (string c in chunks)
            {
                Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, c);
            }
        }

        // ---- help text ----

        /// <summary>Shows help text: shape (0), loop, beep, duration in ms (-1 = until cleared or replaced).</summary>
        public static void DisplayHelpText(string text, int shape, bool loop, bool beep, int duration)
            => DisplayHelpTextExtra(shape, loop, beep, duration, text);

        /// <summary>Shows help text made of several pieces (each piece may be longer than one component holds).</summary>
        public static void DisplayHelpTextExtra(int shape, bool loop, bool beep, int duration, params string[] text)
        {
            List<string> chunks = Chunks(text);
            Function.Call(Hash.BEGIN_TEXT_COMMAND_DISPLAY_HELP, LabelFor(chunks));
            AddComponents(chunks);
            Function.Call(Hash.END_TEXT_COMMAND_DISPLAY_HELP, shape, loop, beep, duration);
        }

        /// <summary>Shows help text for this frame (call it every frame while it should show).</summary>
        public static void DisplayHelpTextFrame(string text)
            => DisplayHelpTextExtra(0, false, false, -1, text);

        /// <summary>Shows the game's help text label for this frame.</summary>
        public static void DisplayHelpTextThisFrame(string label, bool beep = false)
        {
            Function.Call(Hash.BEGIN_TEXT_COMMAND_DISPLAY_HELP, label);
            Function.Call(Hash.END_TEXT_COMMAND_DISPLAY_HELP, 0, false, beep, -1);
        }

        public static void BeginTextCommandDisplayHelp(string label)
            => Function.Call(Hash.BEGIN_TEXT_COMMAND_DISPLAY_HELP, label);

        public static void EndTextCommandDisplayHelp(int shape, bool loop, bool beep, int duration)
            => Function.Call(Hash.END_TEXT_COMMAND_DISPLAY_HELP, shape, loop, beep, duration);

        public static void ClearHelp(bool toggle = true)
            => Function.Call(Hash.CLEAR_HELP, toggle);

        public static void ClearAllHelpMessages()
            => Function.Call(Hash.CLEAR_ALL_HELP_MESSAGES);

        public static void ClearBrief()
            => Function.Call(Hash.CLEAR_BRIEF);

        /// <summary>Clears the help text once the player is between inner and outer distance from pos,
        /// i.e. has just walked out of the prompt's range.</summary>
        public static void ClearHelpDistance(Vector3 pos, float outer, float inner)
        {
            float d = Game.Player.Character.Position.DistanceTo(pos);
            if (d >= inner && d < outer)
            {
                ClearHelp(true);
            }
        }

        // ---- subtitles and notifications ----

        /// <summary>Shows a subtitle (objective text) for a duration in ms.</summary>
        public static void ShowSubtitle(string text, int duration = 2500, bool drawImmediately = true)
        {
            List<string> chunks = Chunks(new[] { text });
            Function.Call(Hash.BEGIN_TEXT_COMMAND_PRINT, LabelFor(chunks));
            AddComponents(chunks);
            Function.Call(Hash.END_TEXT_COMMAND_PRINT, duration, drawImmediately);
        }

        /// <summary>Posts a feed message with a picture (texture dict and name), sender and subject; the message
        /// is given in pieces.</summary>
        public static void ShowNotificationExtra(string picDict, string picName, string sender, string subject, bool flash, params string[] message)
        {
            List<string> chunks = Chunks(message);
            Function.Call(Hash.BEGIN_TEXT_COMMAND_THEFEED_POST, LabelFor(chunks));
            AddComponents(chunks);
            Function.Call(Hash.END_TEXT_COMMAND_THEFEED_POST_MESSAGETEXT, picDict, picName, flash, 1, sender, subject);
            Function.Call(Hash.END_TEXT_COMMAND_THEFEED_POST_TICKER, false, true);
        }

        /// <summary>Posts a feed message of up to three pieces (empty pieces are left out) with a picture.</summary>
        public static void ShowNotificationLong(string msg1, string msg2, string msg3, string picDict, string picName, string sender, string subject, bool flash)
        {
            var parts = new List<string>();
            foreach (string m in new[] { msg1, msg2, msg3 })
            {
                if (!string.IsNullOrEmpty(m))
                {
                    parts.Add(m);
                }
            }
            ShowNotificationExtra(picDict, picName, sender, subject, flash, parts.ToArray());
        }

        /// <summary>Wraps text in a colour code and the code to return to afterwards.</summary>
        public static string GetTextColor(string text, string colour, string resetColour)
            => colour + text + resetColour;

        /// <summary>The inline blip icon for a blip sprite id, to put in text.</summary>
        public static string GetTextBlip(int sprite)
            => "~BLIP_" + sprite + "~";

        /// <summary>The name of the street at a position.</summary>
        public static string GetStreetName(Vector3 pos)
        {
            var street = new OutputArgument();
            var crossing = new OutputArgument();
            Function.Call(Hash.GET_STREET_NAME_AT_COORD, pos.X, pos.Y, pos.Z, street, crossing);
            return Function.Call<string>(Hash.GET_STREET_NAME_FROM_HASH_KEY, street.GetResult<int>()) ?? "";
        }

        // ---- on-screen drawing ----

        /// <summary>Draws a sprite of a streamed texture dict this frame (the dict is requested on first use
        /// and drawn once loaded).</summary>
        public static void drawSprite2(string dict, string name, float x, float y, float width, float height, int r, int g, int b, int a)
        {
            if (!Function.Call<bool>(Hash.HAS_STREAMED_TEXTURE_DICT_LOADED, dict))
            {
                Function.Call(Hash.REQUEST_STREAMED_TEXTURE_DICT, dict, false);
                return;
            }
            Function.Call(Hash.DRAW_SPRITE, dict, name, x, y, width, height, 0f, r, g, b, a, false);
        }

        /// <summary>Draws text at a screen position this frame.</summary>
        public static void drawText(string text, float x, float y, float scale, int r, int g, int b)
            => drawText3(text, x, y, scale, r, g, b, 4, 0f, 1f);

        /// <summary>Draws text at a screen position this frame with a font and a wrap range.</summary>
        public static void drawText3(string text, float x, float y, float scale, int r, int g, int b, int font, float wrapStart, float wrapEnd)
        {
            Function.Call(Hash.SET_TEXT_FONT, font);
            Function.Call(Hash.SET_TEXT_SCALE, scale, scale);
            Function.Call(Hash.SET_TEXT_COLOUR, r, g, b, 255);
            Function.Call(Hash.SET_TEXT_WRAP, wrapStart, wrapEnd);
            Function.Call(Hash.SET_TEXT_OUTLINE);
            List<string> chunks = Chunks(new[] { text });
            Function.Call(Hash.BEGIN_TEXT_COMMAND_DISPLAY_TEXT, LabelFor(chunks));
            AddComponents(chunks);
            Function.Call(Hash.END_TEXT_COMMAND_DISPLAY_TEXT, x, y, 0);
        }

        /// <summary>Draws the mission cylinder marker at pos while the player is within drawDistance.</summary>
        public static void DrawMissionMarker(Vector3 pos, float drawDistance, Vector3 scale, Color color)
        {
            if (Game.Player.Character.Position.DistanceTo(pos) < drawDistance)
            {
                World.DrawMarker(MarkerType.VerticalCylinder, pos, Vector3.Zero, Vector3.Zero, scale, color);
            }
        }

        // ---- HUD, radar and pause menu ----

        public static void HudandRadar(bool hud, bool radar)
        {
            Function.Call(Hash.DISPLAY_HUD, hud);
            Function.Call(Hash.DISPLAY_RADAR, radar);
        }

        public static void HideHudAndRadarThisFrame()
            => Function.Call(Hash.HIDE_HUD_AND_RADAR_THIS_FRAME);

        public static bool IsPauseMenuActive()
            => Function.Call<bool>(Hash.IS_PAUSE_MENU_ACTIVE);

        public static int GetPauseMenuState()
            => Function.Call<int>(Hash.GET_PAUSE_MENU_STATE);

        /// <summary>Shows the radar as the map of an interior this frame (interior hash, its x/y, heading, level).</summary>
        public static void SetRadarAsInteriorThisFrame(uint interior, Vector2 pos, int heading, int level)
            => Function.Call(Hash.SET_RADAR_AS_INTERIOR_THIS_FRAME, interior, pos.X, pos.Y, heading, level);

        /// <summary>Shows wanted stars without a real wanted level (0 = off).</summary>
        public static void Set_Fake_Wanted_Level(int level)
            => Function.Call(Hash.SET_FAKE_WANTED_LEVEL, level);

        public static void FlashMinimapDisplay()
            => Function.Call(Hash.FLASH_MINIMAP_DISPLAY);

        // ---- blips and GPS ----

        /// <summary>A mission blip at a position with a GPS route to it (yellow standard blip by default).</summary>
        public static Blip CreateMissionBlip(Vector3 pos, BlipSprite sprite = BlipSprite.Standard, BlipColor color = BlipColor.Yellow)
        {
            Blip blip = AddBlipForCoord(pos);
            blip.Sprite = sprite;
            blip.Color = color;
            Function.Call(Hash.SET_BLIP_ROUTE, blip.Handle, true);
            Function.Call(Hash.SET_BLIP_ROUTE_COLOUR, blip.Handle, (int)color);
            routeBlip = blip;
            return blip;
        }

        /// <summary>Switches off the GPS route that CreateMissionBlip set.</summary>
        public static void CLEAR_GPS_ROUTE()
        {
            if (routeBlip != null && Function.Call<bool>(Hash.DOES_BLIP_EXIST, routeBlip.Handle))
            {
                Function.Call(Hash.SET_BLIP_ROUTE, routeBlip.Handle, false);
            }
            routeBlip = null;
        }

        public static Blip AddBlipForCoord(Vector3 pos)
            => new Blip(Function.Call<int>(Hash.ADD_BLIP_FOR_COORD, pos.X, pos.Y, pos.Z));

        /// <summary>A rectangular area blip (size = width, height).</summary>
        public static Blip AddBlipForArea(Vector3 pos, Vector2 size)
            => new Blip(Function.Call<int>(Hash.ADD_BLIP_FOR_AREA, pos.X, pos.Y, pos.Z, size.X, size.Y));

        public static Blip AddBlipForRadius(Vector3 pos, float radius)
            => new Blip(Function.Call<int>(Hash.ADD_BLIP_FOR_RADIUS, pos.X, pos.Y, pos.Z, radius));

        /// <summary>Keeps a search-area blip readable: with a GPS route and clear while the player is outside
        /// the radius, faint and without a route once inside it.</summary>
        public static void BlipRadiusControl(Blip blip, float radius)
        {
            if (blip == null || !Function.Call<bool>(Hash.DOES_BLIP_EXIST, blip.Handle))
            {
                return;
            }
            Vector3 p = Game.Player.Character.Position, c = blip.Position;
            float dx = p.X - c.X, dy = p.Y - c.Y;
            bool inside = dx * dx + dy * dy < radius * radius;
            Function.Call(Hash.SET_BLIP_ALPHA, blip.Handle, inside ? 80 : 160);
            Function.Call(Hash.SET_BLIP_ROUTE, blip.Handle, !inside);
        }

        public static void SetBlipFlashes(Blip blip, bool toggle = true)
        {
            if (blip != null)
            {
                Function.Call(Hash.SET_BLIP_FLASHES, blip.Handle, toggle);
            }
        }

        public static void SetBlipFlashInterval(Blip blip, int interval)
        {
            if (blip != null)
            {
                Function.Call(Hash.SET_BLIP_FLASH_INTERVAL, blip.Handle, interval);
            }
        }

        public static void SetBlipFlashTimer(Blip blip, int duration)
        {
            if (blip != null)
            {
                Function.Call(Hash.SET_BLIP_FLASH_TIMER, blip.Handle, duration);
            }
        }

        /// <summary>Flashing on/off with its interval and how long it lasts (ms).</summary>
        public static void SET_BLIP_FLASH(Blip blip, bool flash, int interval, int duration)
        {
            SetBlipFlashes(blip, flash);
            SetBlipFlashInterval(blip, interval);
            SetBlipFlashTimer(blip, duration);
        }

        public static void SetBlipRotationWithFloat(Blip blip, float heading)
        {
            if (blip != null)
            {
                Function.Call(Hash.SET_BLIP_ROTATION_WITH_FLOAT, blip.Handle, heading);
            }
        }

        public static void ShowHeightOnBlip(Blip blip, bool toggle)
        {
            if (blip != null)
            {
                Function.Call(Hash.SHOW_HEIGHT_ON_BLIP, blip.Handle, toggle);
            }
        }
    }
}
