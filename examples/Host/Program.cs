using System;
using System.IO;
using System.Linq;
using System.Reflection;
using GTA;
using GTA.Math;

namespace Host
{
    /// <summary>
    /// The script hook's part and no more: loads TheGoochGarage.dll (built beside the host),
    /// creates every class in it that derives from GTA.Script, then runs frames on the stand-in
    /// (each frame advances the clock and raises every script's Tick) and raises Aborted on quit.
    /// The player's part comes from standard input whenever no frames are pending:
    ///   run N            run N frames (a bare empty line runs one)
    ///   goto X Y Z       put the player (or the vehicle the player drives) there
    ///   face H           turn the player to heading H
    ///   press CONTROL    press a GTA.Control for one frame, e.g. press Context
    ///   hold CONTROL     hold a control down; release CONTROL lets it go
    ///   pick N           the player's pick N on the open screen, accepted a few frames later
    ///   enter / leave    get into the nearest vehicle / out of the current one
    ///   enter MODEL      get into the nearest vehicle of that model, e.g. enter avenger
    ///   kill [R]         shoot dead every other ped within R m (default 50)
    ///   wreck            destroy the nearest vehicle
    ///   die              the player dies
    ///   weapon NAME      the player draws a weapon (a GTA.WeaponHash name, e.g. weapon Pistol)
    ///   seed N           seed the game's random generator
    ///   where            print the player's position, money and vehicle
    ///   quit             unload the scripts and stop
    /// </summary>
    public static class Program
    {
        private static int pendingFrames;
        private static int acceptIn;
        private static bool quit;

        public static int Main(string[] args)
        {
            string exeFolder = Path.GetDirectoryName(typeof(Program).Assembly.Location);
            string gameFolder = args.Length > 0 ? args[0] : FindGameFolder(exeFolder);
            Directory.SetCurrentDirectory(gameFolder);

            Assembly mod = Assembly.LoadFrom(Path.Combine(exeFolder, "TheGoochGarage.dll"));
            foreach (Type type in mod.GetTypes().Where(t => typeof(Script).IsAssignableFrom(t) && !t.IsAbstract))
            {
                Activator.CreateInstance(type);
            }
            StandIn.Print("[host] game folder " + gameFolder + ", scripts: " + string.Join(", ", StandIn.Scripts.Select(s => s.GetType().Name)));

            StandIn.Frame += OnFrame;
            while (!quit)
            {
                StandIn.RunFrame();
            }
            StandIn.Frame -= OnFrame;
            StandIn.AbortScripts();
            return 0;
        }

        private static string FindGameFolder(string folder)
        {
            for (string dir = folder; dir != null; dir = Path.GetDirectoryName(dir))
            {
                if (Directory.Exists(Path.Combine(dir, "scripts", "TGGAssets")))
                {
                    return dir;
                }
            }
            return Directory.GetCurrentDirectory();
        }

        // Runs once a frame, also while a script waits, so the player can act at any point.
        private static void OnFrame()
        {
            while (pendingFrames == 0 && !quit)
            {
                string line = Console.ReadLine();
                if (line == null)
                {
                    quit = true;
                    break;
                }
                Command(line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
            }
            if (pendingFrames > 0)
            {
                pendingFrames--;
            }
            if (acceptIn > 0 && --acceptIn == 0)
            {
                StandIn.Press(Control.FrontendAccept);
            }
        }

        private static void Command(string[] words)
        {
            Ped player = Game.Player.Character;
            try
            {
                switch (words.Length == 0 ? "run" : words[0].ToLowerInvariant())
                {
                    case "run":
                        pendingFrames = words.Length > 1 ? int.Parse(words[1]) : 1;
                        break;
                    case "goto":
                        Vector3 to = new Vector3(float.Parse(words[1]), float.Parse(words[2]), float.Parse(words[3]));
                        if (player.CurrentVehicle != null)
                        {
                            player.CurrentVehicle.Position = to;
                        }
                        else
                        {
                            player.Position = to;
                        }
                        pendingFrames = 1;
                        break;
                    case "press":
                        StandIn.Press(ParseControl(words[1]));
                        pendingFrames = 1;
                        break;
                    case "hold":
                    case "release":
                        StandIn.Hold(ParseControl(words[1]), words[0] == "hold");
                        break;
                    case "pick":
                        // The screens read the pick every few frames, so the accept follows once it has been read.
                        StandIn.SetScaleformValue(int.Parse(words[1]));
                        acceptIn = 6;
                        pendingFrames = 7;
                        break;
                    case "enter":
                        Vehicle nearest = World.GetNearbyVehicles(player, 15f).Where(v => words.Length < 2 || v.Model == new Model(words[1]))
                            .OrderBy(v => v.Position.DistanceTo(player.Position)).FirstOrDefault();
                        if (nearest != null)
                        {
                            player.SetIntoVehicle(nearest, VehicleSeat.Driver);
                        }
                        pendingFrames = 1;
                        break;
                    case "leave":
                        player.Task.LeaveVehicle();
                        pendingFrames = 1;
                        break;
                    case "kill":
                        foreach (Ped ped in World.GetNearbyPeds(player, words.Length > 1 ? float.Parse(words[1]) : 50f))
                        {
                            ped.Kill();
                        }
                        pendingFrames = 1;
                        break;
                    case "wreck":
                        Vehicle wreck = World.GetNearbyVehicles(player, 50f).OrderBy(v => v.Position.DistanceTo(player.Position)).FirstOrDefault();
                        if (wreck != null)
                        {
                            wreck.Health = 0;
                        }
                        pendingFrames = 1;
                        break;
                    case "die":
                        player.Kill();
                        pendingFrames = 1;
                        break;
                    case "weapon":
                        player.Weapons.Give((WeaponHash)Enum.Parse(typeof(WeaponHash), words[1], true), 250, true, true);
                        break;
                    case "face":
                        player.Heading = float.Parse(words[1]);
                        pendingFrames = 1;
                        break;
                    case "seed":
                        StandIn.Seed(int.Parse(words[1]));
                        break;
                    case "where":
                        StandIn.Print("[host] player at " + player.Position + ", money " + Game.Player.Money + (player.CurrentVehicle != null ? ", in a vehicle" : ""));
                        break;
                    case "quit":
                        quit = true;
                        break;
                    default:
                        StandIn.Print("[host] unknown command " + words[0]);
                        break;
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is IndexOutOfRangeException || ex is ArgumentException)
            {
                StandIn.Print("[host] bad command: " + string.Join(" ", words));
            }
        }

        private static Control ParseControl(string name)
        {
            return (Control)Enum.Parse(typeof(Control), name, true);
        }
    }
}
