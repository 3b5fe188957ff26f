/*
 * Turns off USB power-saving values for instances of three fixed USB enumeration keys under HKLM.
 * FixUpRegistry walks every instance subkey of each root, opens its Device Parameters key for
 * writing, and forces four power-management values to DWORD 0. It returns true if any value was
 * changed. Instances whose parameters key was processed are remembered in a static list, so later
 * calls in the same process skip them. Registry exceptions are not caught and reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace CyvaVan.Service.Common.Utils
{
    public static class HidDevicesRegistryWorkaround
    {
        /// <summary>
        /// The leading backslash makes the concatenation a relative path such as
        /// "&lt;instance&gt;\Device Parameters".
        /// </summary>
        private const string SubKey = @"\Device Parameters";

        private const string DeviceSelectiveSuspended = "DeviceSelectiveSuspended";
        private const string EnhancedPowerManagementEnabled = "EnhancedPowerManagementEnabled";
        private const string SelectiveSuspendEnabled = "SelectiveSuspendEnabled";
        private const string AllowIdleIrpInD3 = "AllowIdleIrpInD3";
        /// <summary>
        /// Both lists are built here, before any static member first runs.
        /// </summary>
        static HidDevicesRegistryWorkaround()
        {
            processedKeys = new List<string>();
            RootKeys = new List<string>()
            {
                @"SYSTEM\CurrentControlSet\Enum\USB\VID_1B1C&PID_0C04",
                @"SYSTEM\CurrentControlSet\Enum\USB\VID_1B1C&PID_0C10",
                @"SYSTEM\CurrentControlSet\Enum\USB\VID_1B1C&PID_0C0B",
            };
        }
        private static List<string> RootKeys;

        public static bool FixUpRegistry()
        {
            var isChanged = false;

            foreach (var key in RootKeys)
            {
                using (var regKey = Registry.LocalMachine.OpenSubKey(key))
                {
                    if (regKey != null)
                    {
                        // The filter skips instances already handled; an instance without a
                        // parameters key is never recorded, so it is looked at again on each call.
                        foreach (var subKeyName in regKey.GetSubKeyNames().Where(s => !processedKeys.Contains(s)))
                        {
                            // The true argument opens the key writable, which the value updates
                            // below need.
                            using (var regSubKey = regKey.OpenSubKey(subKeyName + SubKey, true))
                            {
                                if (regSubKey != null)
                                {
                                    // The |= operator always evaluates its right side, so all four
                                    // values are checked even after an earlier one reports a
                                    // change.
                                    isChanged |= CheckRegistryKey(regSubKey, DeviceSelectiveSuspended);
                                    isChanged |= CheckRegistryKey(regSubKey, EnhancedPowerManagementEnabled);
                                    isChanged |= CheckRegistryKey(regSubKey, SelectiveSuspendEnabled);
                                    isChanged |= CheckRegistryKey(regSubKey, AllowIdleIrpInD3);
                                    // The name is recorded only after its parameters key opened,
                                    // so the same instance is not rewritten on later calls.
                                    processedKeys.Add(subKeyName);
                                }
                            }
                        }
                    }
                }
            }

            return isChanged;
        }

        private static List<string> processedKeys;

        /// <summary>
        /// Returns true only when the value was rewritten. A missing value is not created, and
        /// kinds other than DWORD and Binary are left alone.
        /// </summary>
        private static bool CheckRegistryKey(RegistryKey regKey, string subKey)
        {
            var result = false;

            if (regKey.GetValueNames().Contains(subKey))
            {
                if (regKey.GetValueKind(subKey) == RegistryValueKind.DWord)
                {
                    // A DWORD is returned as an int: 1 gives true and is rewritten to 0, while 0
                    // gives false and stays untouched.
                    result = (int) regKey.GetValue(subKey, 0) != 0;

                    if (result)
                    {
                        SetDword(regKey, subKey, 0);
                    }
                }else if (regKey.GetValueKind(subKey) == RegistryValueKind.Binary)
                {
                    // A binary value is counted as a change whatever its bytes are, then deleted
                    // and recreated as DWORD 0.
                    result = true;
                    regKey.DeleteValue(subKey);
                    SetDword(regKey, subKey, 0);
                }
            }

            return result;
        }

        /// <summary>
        /// Passing an int to SetValue stores the value as REG_DWORD.
        /// </summary>
        private static void SetDword(RegistryKey regKey, string subKey, int value)
        {
            regKey.SetValue(subKey, value);
        }
        /// <summary>
        /// A byte array passed to SetValue is stored as REG_BINARY.
        /// </summary>
        private static void SetBinary(RegistryKey regKey, string subKey, byte[] value)
        {
            regKey.SetValue(subKey, value);
        }
        /// <summary>
        /// Wraps the single byte in a one-element array.
        /// </summary>
        private static void SetBinary(RegistryKey regKey, string subKey, byte value)
        {
            SetBinary(regKey, subKey, new byte[] {value});
        }
    }
}
