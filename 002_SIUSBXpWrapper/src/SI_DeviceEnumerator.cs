/*
 * Lists the attached USB devices that match a device type's MatchDevice attributes and creates one
 * instance of that type for each match. The device count is read once, and then each index's VID
 * and PID are tested against the type's attributes, including inherited ones. For a matching
 * index, the name and serial are read and passed, together with the index, to the type's
 * constructor through reflection. Results are produced lazily, so the native calls run only as the
 * sequence is iterated.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SIUSBXpWrapper
{
    public sealed class SI_DeviceEnumerator
    {
        public static IEnumerable<T> EnumerateOld<T>() 
            where T : SI_DeviceOld
        {
            return Enumerate(typeof(T)).Cast<T>();
        }

        public static IEnumerable<T> EnumerateNative<T>()
            where T : SiUSBXpWrapper.SI_DeviceNative
        {
            return Enumerate(typeof(T)).Cast<T>();
        }

        internal static IEnumerable<object> Enumerate(Type deviceType)
        {
            uint deviceCount = 0;
            USBCommandHandler.SI_GetNumDevices(ref deviceCount);

            if (deviceCount == 0)
            {
                yield break;
            }

            var attributes = SelectAttributes(deviceType).ToArray();
            if (attributes.Length == 0)
            {
                // No attributes specified.
                yield break;
            }

            for (uint i = 0; i < deviceCount; i++)
            {
                var pid = USBCommandHandler.SI_GetPID(i);
                var vid = USBCommandHandler.SI_GetVID(i);

                // A type with several attributes matches a device when any one of them matches.
                if (attributes.Any(a => a.Match(vid, pid)))
                {
                    var name = USBCommandHandler.SI_GetDeviceName(i);
                    // May return null.
                    var serial = USBCommandHandler.SI_GetDeviceSerialNumber(i);
                    // Needs a public constructor taking (string name, string vid, string pid,
                    // string serial, int index) in that order; AnyDeviceOld supplies one, while
                    // SI_DeviceOld itself has no such constructor.
                    var result = Activator.CreateInstance(deviceType, name, vid, pid, serial, (int)i);
                    yield return result;
                }
            }
        }

        private static IEnumerable<MatchDeviceAttribute> SelectAttributes(Type type)
        {
            return type.GetCustomAttributes(typeof(MatchDeviceAttribute), true).Cast<MatchDeviceAttribute>();
        }
    }
}
