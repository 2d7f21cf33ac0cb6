using System;
using System.Collections.Generic;
using System.IO;
using PelvoZa.libSvCommonUtilities;

namespace PelvoZa.libSvOpenDistricts.Districts
{
    public enum DistrictPlanTypes
    {
    }

    /// <summary>
    /// The plan that the district-drawing program saved last: entry 0 of condensedList is a blank
    /// placeholder, then one condensed string (the district's census unit IDs) per district.
    /// </summary>
    public class SnapshotFile
    {
        public List<string> condensedList { get; set; }
        public string planName { get; set; }
        public string planType { get; set; }
        public int districtCount { get; set; }
        public DateTime snapshotTime { get; set; }
    }

    public static class Snapshot
    {
        /// <summary>
        /// Where the district-drawing program saves the snapshot, as data contract XML.
        /// </summary>
        public static string FilePath
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData,
                    Environment.SpecialFolderOption.DoNotVerify), "PelvoZa", "Snapshot.xml");
            }
        }

        /// <summary>
        /// Returns the saved snapshot, or null when there is none.
        /// </summary>
        public static SnapshotFile Load()
        {
            if (!File.Exists(FilePath)) { return null; }
            return (SnapshotFile)SerializationManager.Deserialize(typeof(SnapshotFile), File.ReadAllBytes(FilePath));
        }
    }
}
