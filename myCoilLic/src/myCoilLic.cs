/*
 * Decides whether the running program is licensed by decrypting a licence file that sits next to
 * the application and comparing its fields with the machine and process. clsLicence runs the whole
 * check once, from its constructor, and exposes the result through Valid. clsCrypt does the cipher
 * work: the caller sets Password and InBuffer, then calls Decrypt or Encrypt and reads OutBuffer.
 * The licence holds name=value records, and which field has to match depends on the kind of host
 * process: an IP address or domain for web servers, an application name for desktop programs, and
 * a MAC address for the myCoil process itself.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System.Reflection;
using System.IO;
using System.Net;

using System.Security.Cryptography;
using System.Configuration;

using System.Net.Sockets;
using System.Net.NetworkInformation;


namespace myCoilLic {
    public class clsLicence {
        /// <summary>
        /// Starts out false and is set only inside CheckLicence, so Valid reflects the single check
        /// made at construction.
        /// </summary>
        private bool zValid;

        public bool Valid {
            get { return zValid; }
        }


        /// <summary>
        /// The check runs only here, so any change to the licence file or network later on is not
        /// seen by an existing instance.
        /// </summary>
        public clsLicence() {

            CheckLicence();

            bool bValid = Valid;
        }

        private void CheckLicence () {

            string xx = Assembly.GetExecutingAssembly().Location;
            string sBasePath = AppDomain.CurrentDomain.BaseDirectory;
            string sLicensePath = sBasePath + "myCoil.acd";

            string domain = IPGlobalProperties.GetIPGlobalProperties().DomainName;

            
            // A bin\Data folder takes precedence over the base directory, so the same binary finds
            // the file in either layout.
            if (Directory.Exists(sBasePath + @"bin\Data")) {
                sLicensePath = sBasePath + @"bin\Data\myCoil.acd";
            }


            zValid = false;

            string currentApplication = Assembly.GetEntryAssembly().GetName().Name.ToLower();
            string sApplication = Process.GetCurrentProcess().ProcessName.ToLower();
            // Strips the seven characters of ".vshost", for example "mycoil.vshost" becomes
            // "mycoil", so that debugger-hosted runs compare like normal ones.
            if (sApplication.ToLower().EndsWith(".vshost")) {
                sApplication = sApplication.Substring(0, sApplication.Length-7);
            }

            bool isWeb = false;
            bool isDesktop = false;

            // Known web server process names mean web mode, and any name other than MYCOIL means
            // desktop mode. The MYCOIL process sets neither flag and falls through to the MAC
            // address branch below.
            if (sApplication.ToUpper() == "IISEXPRESS" || sApplication.ToUpper() == "W3WP" || sApplication.ToUpper() == "ASPNET_WP" || sApplication.ToUpper() == "WEBDEV")
            {
                isWeb = true;
            }
            else if (sApplication.ToUpper() != "MYCOIL")
            {
                isDesktop = true;
            }

            // Holds IPv4 addresses first and then IPv6 addresses, because the two loops run in
            // that order. The web check compares the licence's single IpAddress with every entry.
            List<string> arIP6 = new List<string>();

            IPAddress[] ipAddresses = Dns.GetHostAddresses(Dns.GetHostName());
            foreach (IPAddress ipAddress in ipAddresses) {
                if (ipAddress.AddressFamily == AddressFamily.InterNetwork) {
                    arIP6.Add(ipAddress.ToString());
                }
            }

            foreach (IPAddress ipAddress in ipAddresses) {
                if (ipAddress.AddressFamily == AddressFamily.InterNetworkV6) {
                    arIP6.Add(ipAddress.ToString());
                }
            }

            List<string> arMacAddress = new List<string>();

            NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface nic in nics) {
                // Only Ethernet and Wi-Fi adapters that are up count, so a MAC address on a
                // disconnected or virtual adapter will not match the licence.
                if (nic.NetworkInterfaceType == NetworkInterfaceType.Ethernet || nic.NetworkInterfaceType == NetworkInterfaceType.Wireless80211) {
                    if (nic.OperationalStatus == OperationalStatus.Up)
                    {
                        arMacAddress.Add(nic.GetPhysicalAddress().ToString());
                    }
                }
            }


            if (File.Exists(sLicensePath)) {
				clsCrypt objCrypt = new clsCrypt();
                objCrypt.Password = @"LICENCE_PASSWORD_PLACEHOLDER";
				
                StreamReader reader = new StreamReader(sLicensePath);
                objCrypt.InBuffer = reader.ReadToEnd();
                reader.Close();
                objCrypt.Decrypt();

                string[] arData;

                // These default to yesterday, so a licence without a ProgDate equals compareDate
                // and passes the expiry test at the end.
                DateTime ProgDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day).AddDays(-1);
                DateTime PriceDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day).AddDays(-1);
                DateTime compareDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day).AddDays(-1);

                List<string> arApplication = new List<string>();


                string sMacAddress = "";
                string sIpAddress = "";
                string sDomain = "";



                // The plaintext is a series of records separated by '|'. Any record without an '='
                // is skipped.
                string[] lines = objCrypt.OutBuffer.Split(char.Parse("|"));
                foreach (string line in lines) {
                    arData = line.Split(char.Parse("="));
                    if (arData.Length - 1 >= 1) {
                        string sName = arData[0];
                        string sValue = "";
                        // Rejoins everything after the first '=', so "Domain=a=b" gives name
                        // "Domain" and value "a=b".
                        for (int i = 1; i < arData.Length; i ++) {
                            if (i > 1) {
                                sValue += "=";  
                            }
                            sValue += arData[i];
                        }

                        switch (sName) {
                            case "ProgDate":
                                // Dates are read as year.month.day. A part that is missing or not
                                // a number makes int.Parse or the indexing throw out of the
                                // constructor.
                                string[] arProgDate = sValue.Split(char.Parse("."));
                                ProgDate = new DateTime(int.Parse(arProgDate[0]), int.Parse(arProgDate[1]), int.Parse(arProgDate[2]));

                                break;
                            case "PriceDate":
                                string[] arPriceDate = sValue.Split(char.Parse("."));
                                PriceDate = new DateTime(int.Parse(arPriceDate[0]), int.Parse(arPriceDate[1]), int.Parse(arPriceDate[2]));
                                break;
                            case "Application":
                                // Entries are separated by ';' and lowercased so they can be
                                // compared with the lowercased process and assembly names.
                                char[] delimiters = new char[] { ';' };
                                string[] arxApplications = sValue.Split(delimiters);
                                if (arxApplications.Length > 0) {
                                    foreach (string xxApplication in arxApplications) {
                                        arApplication.Add(xxApplication.ToLower());
                                    }
                                }
                                break;
                            case "MacAddress":
                                sMacAddress = sValue;
                                break;
                            case "IpAddress":
                                sIpAddress = sValue;
                                break;
                            case "Domain":
                                sDomain = sValue;
                                break;
                            case "Test":
                                Convert.ToBoolean(int.Parse(sValue));
                                break;
                        }
                    }
                }

                // An application entry of "manual" grants validity whatever the host mode, and it
                // skips the machine checks.
                foreach(string app in arApplication)
                {
                    if(app.ToLower() == "manual")
                    {
                        zValid = true;
                        break;
                    }
                }

                if (!zValid) {
                    // In web mode, a match on any local address wins. Otherwise the machine's DNS
                    // domain must equal the licence's Domain exactly.
                    if (isWeb) {
                        foreach (string ipAddress in arIP6) {
                            if (ipAddress == sIpAddress) {
                                zValid = true;
                                break;
                            }
                        }
                        if (!zValid) {
                            if (domain == sDomain) {
                                zValid = true;
                            }
                        }
                    }
                    else if(isDesktop)
                    {
                        foreach(string xxAppl in arApplication)
                        {
                            // In desktop mode, either the process name or the entry assembly name
                            // may match, which covers hosts whose process name differs from the
                            // assembly name.
                            if(xxAppl == sApplication || xxAppl == currentApplication)
                            {
                                zValid = true;
                                break;
                            }
                        }
                    }
                    else {
                        foreach (string xxMac in arMacAddress) {
                            if (sMacAddress == xxMac) {
                                zValid = true;
                                break;
                            }
                        }
                    }
                }



                // Expiry is checked only after a match. For example, if today is the 10th,
                // compareDate is the 9th: a ProgDate of the 9th stays valid and one of the 8th
                // does not.
                if (zValid) {
                    if (this.zValid) {
                        if (ProgDate < compareDate) {
                            this.zValid = false;
                            return;
                        }
                    }
                }
            } else {
                zValid = false;
            }
        }
    }

    /// <summary>
    /// Symmetric helper that keeps its input, output and password as state. Decrypt expects Base64
    /// ciphertext in InBuffer, and Encrypt produces Base64 in OutBuffer, so each reverses the
    /// other.
    /// </summary>
    internal class clsCrypt {
        private string zInBuffer;
        private string zOutBuffer;
        private string zPassword;

        internal string InBuffer
        {
            get { return zInBuffer; }
            set { zInBuffer = value; }
        }

        internal string OutBuffer
        {
            get { return zOutBuffer; }
            set { zOutBuffer = value; }
        }

        internal string Password
        {
            get {return zPassword;}
            set {zPassword = value;}
        }



        /// <summary>
        /// Reads Base64 text from InBuffer and leaves UTF-8 plaintext in OutBuffer. Bad Base64, a
        /// wrong password or bad padding throws instead of setting OutBuffer.
        /// </summary>
        internal void Decrypt () {
			
			byte[] aInBuffer = Convert.FromBase64String(InBuffer);
            
            AppSettingsReader AppSettings = new AppSettingsReader();
            MD5CryptoServiceProvider objMD5 = new MD5CryptoServiceProvider();
            // The 16-byte MD5 digest of the password serves directly as the Triple DES key, so the
            // same password always yields the same key.
            byte[] abPassword = objMD5.ComputeHash(Encoding.UTF8.GetBytes(Password));
            objMD5.Clear();
		
            TripleDESCryptoServiceProvider objTDES = new TripleDESCryptoServiceProvider();
            objTDES.Key = abPassword;
            // ECB mode with PKCS7 padding needs no IV, and Encrypt must use the same settings for
            // the two methods to round-trip.
            objTDES.Mode = CipherMode.ECB;
            objTDES.Padding = PaddingMode.PKCS7;
            byte[] aDecryptedBuffer = objTDES.CreateDecryptor().TransformFinalBlock(aInBuffer, 0, aInBuffer.Length);
            objTDES.Clear();
			
			OutBuffer = Encoding.UTF8.GetString(aDecryptedBuffer);
		}
		
		
		
		/// <summary>
		/// Takes UTF-8 plaintext from InBuffer and returns Base64 ciphertext in OutBuffer,
		/// producing text that Decrypt can read back with the same Password.
		/// </summary>
		internal void Encrypt () {
            byte[] aInBuffer = Encoding.UTF8.GetBytes(InBuffer);

            AppSettingsReader AppSettings = new AppSettingsReader();
            MD5CryptoServiceProvider objMD5 = new MD5CryptoServiceProvider();
            byte[] abPassword = objMD5.ComputeHash(Encoding.UTF8.GetBytes(Password));
            objMD5.Clear();
		
            TripleDESCryptoServiceProvider objTDES = new TripleDESCryptoServiceProvider();
            objTDES.Key = abPassword;
            objTDES.Mode = CipherMode.ECB;
            objTDES.Padding = PaddingMode.PKCS7;
            byte[] aEncryptedBuffer = objTDES.CreateEncryptor().TransformFinalBlock(aInBuffer, 0, aInBuffer.Length);
            objTDES.Clear();
			
            OutBuffer = Convert.ToBase64String(aEncryptedBuffer, 0, aEncryptedBuffer.Length);	
		}
	}
}
