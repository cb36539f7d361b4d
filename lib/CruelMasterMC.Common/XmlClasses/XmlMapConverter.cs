using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using CruelMasterMC.Common.CDEBUG;
using CruelMasterMC.Common.CEntity;
using GTA;
using GTA.Math;

namespace CruelMasterMC.Common.XmlClasses
{
    /// <summary>
    /// Builds a level-design scene from an XML file, in the constructor: every &lt;Prop&gt;, &lt;Ped&gt; and &lt;Vehicle&gt; of
    /// &lt;Map&gt; is created in the world and kept (in file order) in Scenery, NPCs and Vehs; then SceneCreated is true.
    /// Callers read the lists right after construction (some without waiting on SceneCreated), so it is done at once.
    /// <code>
    /// &lt;Map&gt;
    ///   &lt;Props&gt;&lt;Prop Model="prop_box_wood02a" X="1.0" Y="2.0" Z="3.0" RotX="0" RotY="0" RotZ="90" Frozen="true" /&gt;&lt;/Props&gt;
    ///   &lt;Peds&gt;&lt;Ped Model="s_m_y_blackops_01" X="..." Y="..." Z="..." Heading="..." /&gt;&lt;/Peds&gt;
    ///   &lt;Vehicles&gt;&lt;Vehicle Model="mesa3" X="..." Y="..." Z="..." Heading="..." /&gt;&lt;/Vehicles&gt;
    /// &lt;/Map&gt;
    /// </code>
    /// Model is a model name or a number (decimal or 0x hex); numbers use the invariant culture; missing attributes are 0/false.
    /// </summary>
    public class XmlMapConverter
    {
        public List<Prop> Scenery { get; } = new List<Prop>();
        public List<Ped> NPCs { get; } = new List<Ped>();
        public List<Vehicle> Vehs { get; } = new List<Vehicle>();

        /// <summary>True once every entity of the file has been created (false again after DisposeScene).</summary>
        public bool SceneCreated { get; private set; }

        public XmlMapConverter(string path)
        {
            var doc = new XmlDocument();
            doc.Load(Shared.LocalPath(path));
            foreach (XmlElement e in doc.SelectNodes("/Map/Props/Prop"))
            {
                var prop = World.CreatePropNoOffset(ModelOf(e), Position(e), new Vector3(Num(e, "RotX"), Num(e, "RotY"), Num(e, "RotZ")), false);
                if (prop != null && Flag(e, "Frozen"))
                    prop.IsPositionFrozen = true;
                Scenery.Add(prop);
            }
            foreach (XmlElement e in doc.SelectNodes("/Map/Peds/Ped"))
                NPCs.Add(World.CreatePed(ModelOf(e), Position(e), Num(e, "Heading")));
            foreach (XmlElement e in doc.SelectNodes("/Map/Vehicles/Vehicle"))
                Vehs.Add(World.CreateVehicle(ModelOf(e), Position(e), Num(e, "Heading")));
            SceneCreated = true;
        }

        /// <summary>Deletes every entity the scene created and empties the lists.</summary>
        public void DisposeScene()
        {
            Entities.DeleteList(Scenery);
            Entities.DeleteList(NPCs);
            Entities.DeleteList(Vehs);
            SceneCreated = false;
        }

        private static Model ModelOf(XmlElement e)
        {
            string s = e.GetAttribute("Model").Trim();
            if (s.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                && uint.TryParse(s.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint hex))
                return new Model(unchecked((int)hex));
            if (long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out long number))
                return new Model(unchecked((int)number));
            return new Model(Shared.Id(GTA5DEBUG.joaat(s)));
        }

        private static Vector3 Position(XmlElement e) => new Vector3(Num(e, "X"), Num(e, "Y"), Num(e, "Z"));

        private static float Num(XmlElement e, string name)
            => float.TryParse(e.GetAttribute(name), NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : 0f;

        private static bool Flag(XmlElement e, string name)
        {
            string s = e.GetAttribute(name).Trim();
            return s.Equals("true", StringComparison.OrdinalIgnoreCase) || s == "1";
        }
    }
}
