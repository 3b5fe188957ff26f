/*
 * Reads a semicolon-separated list of device ids from a 64-bit HKLM registry value and keeps the
 * parsed ids in a concurrent map. Other code then asks whether a given id may be enumerated. The
 * mode, fixed when the singleton is built, decides the rule. In link mode an id is allowed only
 * when it is absent from the list, and listed ids seen there are recorded with their names.
 * Otherwise an id is allowed when it is in DeviceIdentity's exclusive list or matches a listed id
 * by prefix. The list stays empty until ActualizeSharingSettings runs, and each call returns
 * whether the set changed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using CyvaVan.Common.DevicesDefinitions.Common;
using Microsoft.Win32;

namespace CyvaVan.Common.DevicesDefinitions.DevicesSharing
{
    public class DevicesSharingService
    {
        private const string DeviceSharingPath = @"SOFTWARE\Elmetec\Elmetec Utility Engine";
        private const string DeviceSharingField = "CLinkPids";
        private const string ElmetecLinkServiceName = "CyvaVan.Service";

        /// <summary>
        /// Int32Converter reads "0x"-prefixed text as hex and plain digits as decimal, so "0x0c16"
        /// and "3094" both parse to 3094.
        /// </summary>
        private readonly Int32Converter converter = new Int32Converter();

        /// <summary>
        /// Maps each parsed id number to its string form from VidPidConverter. Both the registry
        /// refresh and the enumeration checks read this map.
        /// </summary>
        private ConcurrentDictionary<int, string> clinkPids = new ConcurrentDictionary<int, string>();
        /// <summary>
        /// Filled only in link mode, with the name last given for each matching lowercase id.
        /// </summary>
        private ConcurrentDictionary<string, string> presentIds = new ConcurrentDictionary<string, string>();
        private readonly bool isLink;

        private DevicesSharingService()
        {
            // The program's own name (its exe, also under a host such as mono-service) decides the
            // mode for the lifetime of the singleton; enumeration rules invert when running as the
            // link service.
            isLink = AppDomain.CurrentDomain.FriendlyName.StartsWith(ElmetecLinkServiceName);
        }

        /// <summary>
        /// The true argument makes creation thread-safe, so one instance is built on first access
        /// to Instance.
        /// </summary>
        private static Lazy<DevicesSharingService> instance = new Lazy<DevicesSharingService>(() => new DevicesSharingService(), true);

        public static DevicesSharingService Instance
        {
            get
            {
                return instance.Value;
            }
        }

        /// <summary>
        /// A missing key makes OpenSubKey return null, and the GetValue call then throws. The catch
        /// treats that like a non-string value: the list is cleared, and the result is true only if
        /// it held entries.
        /// </summary>
        public bool ActualizeSharingSettings()
        {
            using (RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            {
                using (RegistryKey elmetecUtilityEngine = hklm.OpenSubKey(DeviceSharingPath, false))
                {
                    try
                    {
                        var pids = elmetecUtilityEngine.GetValue(DeviceSharingField, string.Empty);
                        return ParsePids(pids as string);
                    }
                    catch
                    {
                        return ParsePids(null);
                    }
                }
            }
        }

        public bool IsAllowedToEnumerate(string pid)
        {
            return IsAllowedToEnumerate(pid, null);
        }
        /// <summary>
        /// Zero and negative ids are refused outright. Other ids become four lowercase hex digits,
        /// so 3094 becomes "0c16".
        /// </summary>
        public bool IsAllowedToEnumerate(int pid)
        {
            if (pid <= 0)
            {
                return false;
            }

            return IsAllowedToEnumerate(pid.ToString("x4"), null);
        }

        /// <summary>
        /// The name is used only in link mode, to record matches. In the other mode the exclusive
        /// list is checked before the registry list.
        /// </summary>
        public bool IsAllowedToEnumerate(string pid, string name)
        {
            if (isLink)
            {
                return !IsPresent(pid, name);
            }

            if (DeviceIdentity.iCUEExclusives.Contains(pid))
            {
                return true;
            }

            if (IsPresent(pid, name))
            {
                return true;
            }

            return false;
        }

        public string[] GetDevices()
        {
            return clinkPids.Values.ToArray();
        }

        private int ConverPid(string pid)
        {
            try
            {
                return (int)converter.ConvertFromString(pid);
            }
            catch
            {
                return 0;
            }
        }


        /// <summary>
        /// Worked example: "0x0C16;0x0c16;;bad" is lowercased and split with empty parts dropped.
        /// Both "0x0c16" parts parse to 3094, and "bad" becomes 0. Distinct and the key &gt; 0
        /// filter leave {3094}. The map is then brought in line with this set, and any failure
        /// clears it.
        /// </summary>
        private bool ParsePids(string pids)
        {
            bool isPidListDirty = false;
            if (string.IsNullOrEmpty(pids))
            {
                isPidListDirty = clinkPids.Count > 0;
                clinkPids.Clear();
            }
            else
            {
                try
                {
                    List<KeyValuePair<int, string>> newPids = pids.ToLower().Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(ConverPid).Distinct()
                                                             .Select(pid => new KeyValuePair<int, string>(pid, VidPidConverter.ConvertPidFromIntToString(pid)))
                                                             .Where(p => p.Key > 0 && !string.IsNullOrWhiteSpace(p.Value)).ToList();
                    // Both differences are computed before the map changes, so adds and removals
                    // are judged against the same old snapshot.
                    List<int> newPidKeys = newPids.Select(s => s.Key).Except(clinkPids.Keys).ToList();
                    List<int> outDatedPids = clinkPids.Keys.Except(newPids.Select(s => s.Key)).ToList();



                    // Only keys new to the map are written, so existing entries keep their stored
                    // string even if the converter would now return another one.
                    foreach (var newPid in newPids.Where(p => newPidKeys.Contains(p.Key)))
                    {
                        clinkPids.AddOrUpdate(newPid.Key, newPid.Value, (i, s) => newPid.Value);
                        isPidListDirty = true;
                    }

                    foreach (var outDatedPid in outDatedPids)
                    {
                        string value;
                        clinkPids.TryRemove(outDatedPid, out value);
                        isPidListDirty = true;
                    }


                }
                catch (Exception)
                {
                    isPidListDirty = clinkPids.Count > 0;
                    clinkPids.Clear();
                }
            }
            return isPidListDirty;
        }


        private bool IsPresent(string pid, string name)
        {
            // A null pid throws here.
            var lowerPid = pid.ToLower();

            if (isLink)
            {
                // Link mode needs an exact match, while the other mode below accepts a prefix, so
                // "0c1" matches a stored "0c16".
                var isPresent = clinkPids.Values.Any(v => v == lowerPid);
                if (isPresent)
                {
                    presentIds[lowerPid] = name;
                }

                return isPresent;
            }

            return clinkPids.Values.Any(v => v.StartsWith(lowerPid));
        }

        /// <summary>
        /// Returns a snapshot list, so later recordings do not change a list already handed out.
        /// </summary>
        public List<KeyValuePair<string,string>> GetPresentIds()
        {
            return presentIds.ToList();
        }

        /// <summary>
        /// Empties only the recorded matches. The registry-based id list stays as it is.
        /// </summary>
        public void Clear()
        {
            presentIds.Clear();
        }
    }
}
