using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GTA;
using GTA.Math;
using TheGoochGarage;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TheGoochGarage.Tests
{
    /// <summary>
    /// A game session for one test, started as the script hook starts the mod: a fresh game folder
    /// holding the mod's data (and a save when given), a reset stand-in, every Script class of the
    /// mod created. The test plays the player's part between frames and while scripts wait.
    /// </summary>
    public sealed class Play : IDisposable
    {
        public readonly StringWriter Output = new StringWriter();
        public readonly string Folder;
        private readonly string previousFolder = Directory.GetCurrentDirectory();
        private readonly List<KeyValuePair<Func<bool>, Action>> steps = new List<KeyValuePair<Func<bool>, Action>>();
        private int frameBudget;

        public static string SavePath(string folder) => Path.Combine(folder, "scripts", "TGGAssets", "SaveData.xml");

        public Play(MainSaveData save = null, int money = 2000000)
        {
            Folder = Path.Combine(Path.GetTempPath(), "tgg-" + Guid.NewGuid().ToString("N"));
            string assets = Path.Combine(RepoRoot(), "scripts", "TGGAssets");
            foreach (string file in Directory.GetFiles(assets, "*", SearchOption.AllDirectories).Where(f => !f.EndsWith("SaveData.xml")))
            {
                string copy = Path.Combine(Folder, "scripts", "TGGAssets", file.Substring(assets.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            Directory.SetCurrentDirectory(Folder);
            if (save != null)
            {
                DataSaver data = new DataSaver();
                data.SaveData.Add(save);
                DataSaver.Save(data, "TGGAssets", "SaveData");
            }

            // The mod starts from its first static state, as the script hook gives it on every load (a new domain):
            // game times and entities kept in statics by an earlier session would otherwise outlive their world.
            StandIn.Reset();
            foreach (Type type in typeof(Main).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(f => !f.IsLiteral && !f.IsInitOnly))
                {
                    field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
                }
                type.TypeInitializer?.Invoke(null, null);
            }
            StandIn.Output = Output;
            Game.Player.Money = money;
            foreach (Type type in typeof(Main).Assembly.GetTypes().Where(t => typeof(Script).IsAssignableFrom(t) && !t.IsAbstract))
            {
                Activator.CreateInstance(type);
            }
            StandIn.Frame += OnFrame;
        }

        public static string RepoRoot()
        {
            return typeof(Play).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "RepoRoot").Value;
        }

        public static Ped Player => Game.Player.Character;

        /// <summary>Queues a player's step: act runs once, on the first frame (also inside a script's wait) where when holds and every earlier step has run.</summary>
        public Play When(Func<bool> when, Action act)
        {
            steps.Add(new KeyValuePair<Func<bool>, Action>(when, act));
            return this;
        }

        public bool Printed(string text) => Output.ToString().Contains(text);

        /// <summary>Runs frames until done holds; fails the test past the frame budget.</summary>
        public void RunUntil(Func<bool> done, int frames = 20000)
        {
            frameBudget = frames;
            while (!done())
            {
                StandIn.RunFrame();
            }
        }

        public void Frames(int frames)
        {
            int frame = 0;
            RunUntil(() => frame++ == frames);
        }

        /// <summary>
        /// The player walks to the business computer, sits down, picks the car in the slot and accepts; the seed of
        /// the game's random generator, set right before the accept, makes the computer pick mission T.
        /// </summary>
        public T StartBusinessMission<T>(int seed, int slot = 0) where T : Mission
        {
            When(() => true, () => GoTo(1177.94f, -3252.73f, -48.96f))
                .When(() => Printed("Press ~INPUT_CONTEXT~ to enter computer."), () => StandIn.Press(Control.Context))
                .When(() => GarageBusiness.BusinessComputer.OnComputer, () => StandIn.SetScaleformValue(slot))
                .When(() => GarageBusiness.BusinessComputerScaleform.CurrentSelection == slot, () =>
                {
                    StandIn.Seed(seed);
                    StandIn.Press(Control.FrontendAccept);
                });
            RunUntil(() => Story.ActiveMission != null, 1000);
            return Assert.IsAssignableFrom<T>(Story.ActiveMission);
        }

        public static void GoTo(float x, float y, float z)
        {
            if (Player.CurrentVehicle != null)
            {
                Player.CurrentVehicle.Position = new Vector3(x, y, z);
            }
            else
            {
                Player.Position = new Vector3(x, y, z);
            }
        }

        public static void GoTo(Vector3 p) => GoTo(p.X, p.Y, p.Z);

        /// <summary>The drop-off in front of the garage, where cars and prep goods are delivered.</summary>
        public static readonly Vector3 GarageDropOff = new Vector3(-1286.902f, -793.8145f, 17.59329f);

        /// <summary>Where the player is put inside the garage once a delivered car is sold.</summary>
        public static readonly Vector3 GarageInside = new Vector3(1211.244f, -3252.333f, -49.99777f);

        /// <summary>A save at story stage 3 with the business owned and set up, and the heist preps given.</summary>
        public static MainSaveData Owned(bool prep1 = false, bool prep2 = false, bool prep3 = false) =>
            new MainSaveData { StoryProgress = 3, BusinessOwned = true, BusinessTutComplete = true, Prep1 = prep1, Prep2 = prep2, Prep3 = prep3 };

        /// <summary>The save as the mod last wrote it.</summary>
        public static MainSaveData Saved() => DataSaver.GetMainSaveData("TGGAssets", "SaveData").SaveData[0];

        /// <summary>The player's half of a sold car's value, before damage.</summary>
        public static int PlayersHalf(GarageBusiness.VehicleComputerData car) => (int)Math.Round(50 * car.Value / 100.0);

        /// <summary>Queues: the player walks to spot and presses Context once prompt shows after arriving.</summary>
        public Play UseAt(Vector3 spot, string prompt)
        {
            int mark = 0;
            return When(() => true, () => { mark = Output.ToString().Length; GoTo(spot); })
                .When(() => Output.ToString().IndexOf(prompt, mark, StringComparison.Ordinal) >= 0, () => StandIn.Press(Control.Context));
        }

        /// <summary>Queues: the player walks up to the heist table, looks at it, picks the entry on the board and accepts.</summary>
        public Play PickOnTable(int entry)
        {
            return UseAt(new Vector3(1190.037f, -3258.699f, -48.99769f), "Press ~INPUT_CONTEXT~ to look at the table.")
                .When(() => GarageHeist.HeistTable.OnTable, () => StandIn.SetScaleformValue(entry))
                .When(() => GarageHeist.HeistTableScaleform.CurrentSelection == entry, () => StandIn.Press(Control.FrontendAccept));
        }

        private void OnFrame()
        {
            if (--frameBudget < 0)
            {
                throw new TimeoutException("frame budget spent; last lines:\n" + string.Join("\n", Output.ToString().Split('\n').Reverse().Take(15).Reverse()));
            }
            if (steps.Count > 0 && steps[0].Key())
            {
                Action act = steps[0].Value;
                steps.RemoveAt(0);
                act();
            }
        }

        public void Dispose()
        {
            StandIn.Frame -= OnFrame;
            frameBudget = int.MaxValue;
            StandIn.AbortScripts();
            StandIn.Output = Console.Out;
            Directory.SetCurrentDirectory(previousFolder);
            try
            {
                Directory.Delete(Folder, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
