/*
 * Builds a list of dongles for this machine. Plugged USB storage devices are read from the
 * registry, and each becomes a T holding its serial. Keys from an encrypted file of "serial,key"
 * lines are then ORed onto devices whose serials match, ignoring dashes and case. Validate and
 * HasPartialMatchingDongles ask whether any resulting dongle carries every bit of a mask.
 * GetMatchingDongles also adds the dongles field, while the partial variant uses plugged devices
 * only.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace evdaro.ElneLia
{
    class UsbDongleLogic<T>
        where T : UsbDongle, new()
    {
        /// <summary>
        /// Extra dongles merged into GetMatchingDongles only; null or empty means none.
        /// </summary>
        public List<T> dongles;

        private readonly string fileFullPath = "";
        private readonly string encryptKey;

        public UsbDongleLogic(string fileFullPath, string encryptKey)
        {
            this.fileFullPath = fileFullPath;
            this.encryptKey = encryptKey;
        }

        public bool Validate(int mask)
        {
            // True when some dongle has every bit of mask set, e.g. mask 6 with key 7 passes
            // (7&6=6) but key 4 fails (4&6=4). An empty list gives false, and mask 0 passes for
            // any dongle.
            return GetMatchingDongles().FirstOrDefault(usbDongle => (usbDongle.Key & mask) == mask) != null;
        }

        public bool HasPartialMatchingDongles(int mask)
        {
            return GetPartialMatchingDongles().FirstOrDefault(usbDongle => (usbDongle.Key & mask) == mask) != null;
        }

        public List<T> GetMatchingDongles()
        {
            // Alle Dongles, die gesteckt sind.
            var usbDevices = GetUsbDevices();

            var result = usbDevices.Select(usbDevice => new T
            {
                SerialNumber = usbDevice.SerialNumber
            }).ToList();

            //add static dongles
            if (dongles != null && dongles.Count > 0)
            {
                // These are the same objects as in the dongles field, so keys ORed below stay on
                // them across calls.
                result.AddRange(dongles);
            }

            // The file is read only when there is at least one dongle to receive keys.
            if (result.Count > 0 && File.Exists(fileFullPath))
            {
                foreach (var file in (LoadFromFile(fileFullPath, encryptKey)))
                {
                    // Serials are compared with dashes removed on both sides and ignoring case, so
                    // file entry "AB-12" matches device "AB12"; only the first matching dongle
                    // receives the key.
                    var tempResult =
                        result.FirstOrDefault(
                            o =>
                                !string.IsNullOrEmpty(file.Serialnumber) &&
                                !string.IsNullOrEmpty(o.SerialNumber) &&
                                string.Equals(o.SerialNumber.Replace("-", ""),
                                    file.Serialnumber.Replace("-", ""),
                                    StringComparison.OrdinalIgnoreCase));

                    if (tempResult == null) continue;

                    // OR accumulates bits, so two file lines for one serial with keys 1 and 4
                    // leave key 5.
                    tempResult.Key = tempResult.Key | file.Key;
                }
            }

            return result ?? new List<T>()
            {
                new T {Key = 0}
            };
        }

        public List<T> GetPartialMatchingDongles()
        {
            // Alle Dongles, die gesteckt sind.
            var usbDevices = GetUsbDevices();

            // Static dongles from the dongles field are not included here.
            var result = usbDevices.Select(usbDevice => new T
            {
                SerialNumber = usbDevice.SerialNumber
            }).ToList();

            if (result.Count > 0 && File.Exists(fileFullPath))
            {
                foreach (var file in (LoadFromFile(fileFullPath, encryptKey)))
                {
                    var tempResult =
                        result.FirstOrDefault(
                            o =>
                                string.Equals(o.SerialNumber.Replace("-", ""),
                                    file.Serialnumber.Replace("-", ""),
                                    StringComparison.OrdinalIgnoreCase));

                    if (tempResult == null) continue;

                    tempResult.Key = tempResult.Key | file.Key;
                }
            }

            return result ?? new List<T>()
            {
                new T {Key = 0}
            };
        }

        /// <summary>
        /// Lists every file entry with its key, whether or not the device is plugged in.
        /// </summary>
        protected List<T> GetDonglesForCurrentComputer()
        {
            var result = new List<T>();
            if (File.Exists(fileFullPath))
            {
                foreach (var device in LoadFromFile(fileFullPath, encryptKey))
                {
                    result.Add(new T
                    {
                        SerialNumber = device.Serialnumber,
                        Key = device.Key
                    });
                }
            }

            return result;
        }

        /// <summary>
        /// Returns all dongles that are currently plugged to computer
        /// </summary>
        /// <returns></returns>
        private List<UsbDevice> GetUsbDevices()
        {
            return GetUsbDevicesUsingRegistry();
        }

        private List<UsbDevice> GetUsbDevicesUsingRegistry()
        {
            var usbDevices = new List<UsbDevice>();

            try
            {
                using (var rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\USBSTOR\Enum"))
                {
                    if (rk != null)
                    {
                        // The device entries are stored as values named "0", "1", and so on. If
                        // Count is missing, the cast throws and the outer catch returns an empty
                        // list.
                        int devicesCount = (int)rk.GetValue("Count");

                        for (int i = 0; i < devicesCount; i++)
                        {
                            try
                            {
                                // Each value is a backslash-separated device path. Its last
                                // segment is taken as the serial, uppercased with '&' and '_'
                                // removed, so "ab&c_1" becomes "ABC1".
                                string[] regs = ((string)rk.GetValue(i.ToString())).Split('\\');
                                string serial = regs[regs.Length - 1].ToUpper();
                                serial = serial.Replace("&", "");
                                serial = serial.Replace("_", "");

                                var usbDevice = new UsbDevice
                                {
                                    DisplayName = serial,
                                    SerialNumber = serial
                                };

                                usbDevices.Add(usbDevice);
                            }
                            catch (Exception) { }
                        }
                    }
                }
            }
            catch (Exception) { }

            return usbDevices;
        }

        private List<FileDongle> LoadFromFile(string path, string passphrase)
        {
            var result = new List<FileDongle>();

            try
            {
                // The whole file is decrypted at once with the passphrase. If reading or
                // decrypting fails, the message goes to the console and an empty list is returned.
                string source = evdaro.Encryption.Encryption.Decrypt(File.ReadAllText(path), passphrase);
                string[] dongles = source.Split((char)0x0a);

                for (int i = 0; i < dongles.Length; ++i)
                {
                    string line = dongles[i];

                    if (string.IsNullOrWhiteSpace(line)) continue;

                    // Lines are split on newline, trimmed, then split on comma. Lines with fewer
                    // than two fields or a non-integer second field are skipped, and extra fields
                    // are ignored.
                    var info = line.Trim().Split((char)0x2C);

                    if (info.Length < 2) continue;

                    int key = 1;

                    if (!int.TryParse(info[1], out key)) continue;

                    // Serials are uppercased here but keep their dashes, which the comparisons
                    // strip.
                    result.Add(new FileDongle { Serialnumber = info[0].ToUpper(), Key = key });
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }

            return result;
        }
    }
}
