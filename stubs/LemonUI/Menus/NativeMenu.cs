// Replacement of the LemonUI menu library: a menu of items with a selection, driven by the frontend controls.
using System.Collections.Generic;
using System.Drawing;
using GTA;
using LemonUI.Elements;
using LemonUI.Scaleform;

namespace LemonUI.Menus
{
    /// <summary>
    /// A menu: holds its items and a selected index. While visible, Process reads the frontend controls
    /// (up/down move the selection with wrapping, accept activates the selected item, cancel closes the menu)
    /// and prints the menu as plain lines when it opens or its selection changes.
    /// </summary>
    public class NativeMenu : IProcessable
    {
        private readonly List<NativeItem> items = new List<NativeItem>();
        private bool visible;
        private bool redraw;
        private int selectedIndex;

        private readonly string title;
        private readonly string subtitle;

        /// <summary>
        /// The banner drawn at the top of the menu (by default the game's menu background texture).
        /// </summary>
        public I2Dimensional Banner { get; set; } = new ScaledTexture(PointF.Empty, new SizeF(431, 107), "commonmenu", "interaction_bgd");

        public bool UseMouse { get; set; } = true;

        /// <summary>
        /// The instructional buttons shown while the menu is open (Select and Back by default).
        /// </summary>
        public InstructionalButtons Buttons { get; } = new InstructionalButtons(
            new InstructionalButton("Select", Control.FrontendAccept),
            new InstructionalButton("Back", Control.FrontendCancel));

        public NativeMenu(string title, string subtitle)
        {
            this.title = title ?? "";
            this.subtitle = subtitle ?? "";
        }

        public bool Visible
        {
            get => visible;
            set
            {
                if (value && !visible)
                {
                    redraw = true;
                }
                visible = value;
            }
        }

        public void Add(NativeItem item)
        {
            if (item != null && !items.Contains(item))
            {
                items.Add(item);
                redraw = true;
            }
        }

        public void Process()
        {
            if (!visible)
            {
                return;
            }
            if (Game.IsControlJustPressed(Control.FrontendCancel))
            {
                Visible = false;
                return;
            }
            if (items.Count > 0)
            {
                if (Game.IsControlJustPressed(Control.FrontendUp))
                {
                    selectedIndex = (selectedIndex - 1 + items.Count) % items.Count;
                    redraw = true;
                }
                else if (Game.IsControlJustPressed(Control.FrontendDown))
                {
                    selectedIndex = (selectedIndex + 1) % items.Count;
                    redraw = true;
                }
                else if (Game.IsControlJustPressed(Control.FrontendAccept))
                {
                    items[selectedIndex].OnActivated(this);
                }
            }
            if (visible && redraw)
            {
                Draw();
            }
        }

        private void Draw()
        {
            redraw = false;
            string header = title.Length == 0 ? subtitle : subtitle.Length == 0 ? title : title + " - " + subtitle;
            StandIn.Print("[menu] " + header);
            for (int i = 0; i < items.Count; i++)
            {
                StandIn.Print((i == selectedIndex ? "[menu] > " : "[menu]   ") + items[i].Title);
            }
        }
    }
}
