using System;
using System.IO;
using System.Media;
using System.Text;
using System.Threading;
using GTA;

namespace CruelMasterMC.Common.CAudio
{
    /// <summary>
    /// Plays a WAV file (a voice line) without blocking the script, and tells when it has ended.
    /// The length is read from the file's WAV header, and <see cref="Finished"/> is measured on the game clock
    /// (Game.GameTime), not on the wall clock, so the line ends in step with the script's waits in game frames.
    /// The sound itself goes through System.Media.SoundPlayer on a background thread that swallows every error;
    /// without an audio device nothing is heard and the clock alone decides.
    /// </summary>
    public class SoundPlayerEx
    {
        private readonly int durationMs;
        private int startTime;
        private bool started;
        private volatile bool stopped;
        private volatile SoundPlayer player;

        /// <summary>The path given to the constructor.</summary>
        public string SoundLocation { get; }

        public SoundPlayerEx(string path)
        {
            SoundLocation = path;
            durationMs = ReadDurationMs(Shared.LocalPath(path));
        }

        /// <summary>True once the file's length has passed on the game clock since <see cref="PlayAsync"/>, or after <see cref="Stop"/>.</summary>
        public bool Finished => stopped || (started && Game.GameTime - startTime >= durationMs);

        /// <summary>Starts playing and returns at once.</summary>
        public void PlayAsync()
        {
            started = true;
            stopped = false;
            startTime = Game.GameTime;
            string file = Path.GetFullPath(Shared.LocalPath(SoundLocation));
            if (!File.Exists(file))
                return;
            var thread = new Thread(() =>
            {
                try
                {
                    var p = new SoundPlayer(file);
                    player = p;
                    if (!stopped)
                        p.PlaySync();
                }
                catch (Exception)
                {
                    // No usable device or an unreadable file: the line stays silent, the game clock still ends it.
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>Stops playing; <see cref="Finished"/> is true from now on.</summary>
        public void Stop()
        {
            stopped = true;
            try
            {
                player?.Stop();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>Length of a RIFF/WAVE file in ms: the "data" chunk size over the "fmt " chunk's byte rate (0 if unreadable).</summary>
        private static int ReadDurationMs(string file)
        {
            try
            {
                using (var r = new BinaryReader(File.OpenRead(file)))
                {
                    long length = r.BaseStream.Length;
                    if (length < 12 || Encoding.ASCII.GetString(r.ReadBytes(4)) != "RIFF")
                        return 0;
                    r.ReadUInt32();
                    if (Encoding.ASCII.GetString(r.ReadBytes(4)) != "WAVE")
                        return 0;
                    long byteRate = 0, dataSize = -1;
                    while (r.BaseStream.Position + 8 <= length && (byteRate == 0 || dataSize < 0))
                    {
                        string id = Encoding.ASCII.GetString(r.ReadBytes(4));
                        long size = r.ReadUInt32();
                        long next = r.BaseStream.Position + size + (size & 1);
                        if (id == "fmt " && size >= 12)
                        {
                            r.ReadUInt16(); // format
                            r.ReadUInt16(); // channels
                            r.ReadUInt32(); // sample rate
                            byteRate = r.ReadUInt32();
                        }
                        else if (id == "data")
                        {
                            dataSize = Math.Min(size, length - r.BaseStream.Position);
                        }
                        if (next > length)
                            break;
                        r.BaseStream.Position = next;
                    }
                    if (byteRate <= 0 || dataSize <= 0)
                        return 0;
                    return (int)Math.Min(int.MaxValue, dataSize * 1000 / byteRate);
                }
            }
            catch (Exception)
            {
                return 0;
            }
        }
    }
}
