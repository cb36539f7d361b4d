/*
 * Stores a list of MainSaveData records as XML files under a scripts directory. Each method has
 * two overloads: one puts the file in a subfolder, the other puts it directly in scripts. Save
 * writes a DataSaver, and GetMainSaveData reads one back or returns null when the file is absent.
 * CreateFreshSaveData deletes any existing file and returns an in-memory DataSaver holding one
 * default record, which stays off disk until Save is called with it.
 */
using System.IO;
using CruelMasterMC.Common.XmlClasses;
using System.Collections.Generic;

namespace TheGoochGarage
{
    /// <summary>
    /// A single save record: the bool flags start false and StoryProgress starts at 0, and
    /// CreateFreshSaveData hands out exactly these defaults.
    /// </summary>
    public class MainSaveData
    {
        public bool Prep1;
        public bool Prep2;
        public bool Prep3;
        public int StoryProgress = 0;
        public bool BusinessOwned = false;
        public bool BusinessTutComplete = false;
    }
    public class DataSaver
    {
        public static void Save(DataSaver newsavadata, string folderName, string fileName)
        {
            // Callers pass a bare name and the extension is added here. For folderName "TGG" and
            // fileName "main" the path is scripts/TGG/main.xml, relative to the working directory.
            string path = Path.Combine("scripts", folderName, fileName + ".xml");
            XMLSerializer.SaveToXML(newsavadata, path);
        }
        public static void Save(DataSaver newsavadata, string fileName)
        {
            string path = Path.Combine("scripts", fileName + ".xml");
            XMLSerializer.SaveToXML(newsavadata, path);
        }
        public static DataSaver GetMainSaveData(string folderName, string fileName)
        {
            string path = Path.Combine("scripts", folderName, fileName + ".xml");
            // A missing file gives null rather than an exception, so every caller must null-check
            // the result.
            if (System.IO.File.Exists(path))
            {
                var data = XMLSerializer.DeserializeXML<DataSaver>(path);
                return data;
            }
            else
            {
                return null;
            }
        }
        public static DataSaver GetMainSaveData(string fileName)
        {
            string path = Path.Combine("scripts", fileName + ".xml");
            if (System.IO.File.Exists(path))
            {
                var data = XMLSerializer.DeserializeXML<DataSaver>(path);
                return data;
            }
            else
            {
                return null;
            }
        }
        public static DataSaver CreateFreshSaveData(string folderName, string fileName)
        {
            string path = Path.Combine("scripts", folderName, fileName + ".xml");
            if (System.IO.File.Exists(path))
            {
                // Deleting the old file first means GetMainSaveData with the same names returns
                // null until Save writes the new object.
                File.Delete(path);
            }
            DataSaver newsavadata = new DataSaver();
            MainSaveData newsaveitem = new MainSaveData();
            newsavadata.SaveData.Add(newsaveitem);
            return newsavadata;
        }
        public static DataSaver CreateFreshSaveData(string fileName)
        {
            string path = Path.Combine("scripts", fileName + ".xml");
            if (System.IO.File.Exists(path))
            {
                System.IO.File.Delete(path);
            }
            DataSaver newsavadata = new DataSaver();
            MainSaveData newsaveitem = new MainSaveData();
            newsavadata.SaveData.Add(newsaveitem);
            return newsavadata;
        }
        /// <summary>
        /// Initialised inline so CreateFreshSaveData can Add to it without a null check.
        /// </summary>
        public List<MainSaveData> SaveData = new List<MainSaveData>();
    }
}
