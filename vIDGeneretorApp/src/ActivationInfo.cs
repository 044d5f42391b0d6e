/*
 * Holds the fields of one activation record and builds it from either an XML string or a
 * pipe-delimited string. FromAnyData chooses the parser by testing the input with
 * Utils.IsValidXml. The XML path always leaves Signature empty, while the pipe path reads up to
 * seven fields in a fixed order. Each constructor call generates a new Challenge instead of
 * reading one from the input. DecryptedSeed, ActivationCode and SeedKey are not set here and stay
 * null until assigned.
 */
using System;
using System.Collections.Generic;
using prileno.vSAL.vOTPRegistry;

namespace vIDGeneretorApp
{
    public class ActivationInfo
    {
        #region Public
        /// <summary>
        /// ContainsClient looks for this exact value among the semicolon-separated entries of
        /// Clients.
        /// </summary>
        public const string CLIENT_ID = "Win";
        #endregion

        #region Properties
        public string Data
        {
            set;
            get;
        }

        public string ID
        {
            set;
            get;
        }

        public string User
        {
            set;
            get;
        }

        public string Clients
        {
            set;
            get;
        }

        public string EncryptedSeed
        {
            set;
            get;
        }

        public string DecryptedSeed
        {
            set;
            get;
        }

        public string Phone
        {
            set;
            get;
        }

        public string Url
        {
            set;
            get;
        }

        public string Challenge
        {
            set;
            get;
        }

        public string ActivationCode
        {
            set;
            get;
        }

        public string SeedKey
        {
            set;
            get;
        }

        public string Signature
        {
            set;
            get;
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Data keeps the raw input string as given, so the parsed fields can be compared with or
        /// rebuilt from the original.
        /// </summary>
        public ActivationInfo(string data, string id, string user, string clients, string encryptedSeed, string phone, string url, string signature)
        {
            Data = data;
            ID = id;
            User = user;
            Clients = clients;
            EncryptedSeed = encryptedSeed;
            Phone = phone;
            Url = url;
            Signature = signature;
            Challenge = prileno.vSAL.vIDShared.KeyfileHelper.GenerateChallenge();
        }
        #endregion

        #region Public
        /// <summary>
        /// Splits Clients on ';' and trims each entry but keeps empty ones, e.g. "Win; Mac;" gives
        /// "Win", "Mac" and "".
        /// </summary>
        public List<string> GetClientsAsList()
        {
            string[] clients = Clients.Split(';');
            List<string> clientList = new List<string>();

            foreach (string client in clients)
            {
                clientList.Add(client.Trim());
            }

            return clientList;
        }

        public bool ContainsClient()
        {
            // The match is case-sensitive after trimming, so " Win " counts but "win" does not.
            return GetClientsAsList().Contains(CLIENT_ID);
        }

        public static ActivationInfo FromAnyData(string data)
        {
            if (Utils.IsValidXml(data))
            {
                return FromXmlData(data);
            }
            else
            {
                // Any input that is not valid XML is treated as pipe-delimited, with no further
                // format check.
                return FromPipeDelimitedData(data);
            }
        }

        public static ActivationInfo FromXmlData(string data)
        {
            string id = string.Empty;
            string user = string.Empty; 
            string clients = string.Empty;
            string seed = string.Empty;
            string phone = string.Empty;
            string url = string.Empty;
            // GetData fills the variables by ref, and each one starts as an empty string.
            prileno.vSAL.vIDShared.KeyfileBuilder.GetData(data, ref id, ref user, ref clients, ref seed, ref phone, ref url);

            // The XML form carries no signature, so an empty string is passed.
            return new ActivationInfo(data, id, user, clients, seed, phone, url, "");
        }

        public static ActivationInfo FromPipeDelimitedData(string data)
        {
            #region Variables
            string rawData = data;
            string id = string.Empty;
            string user = string.Empty;
            string clients = string.Empty;
            string encryptedSeed = string.Empty;
            string phone = string.Empty;
            string url = string.Empty;
            string signature = string.Empty;

            int chars = int.MinValue;
            string parsedData = string.Empty;
            #endregion

            // Parse the input string
            for (int i = 0; i < 7; i++)
            {
                // Each pass takes the text up to the next '|', or the whole remaining string if
                // there is none.
                chars = data.IndexOf('|');
                if (-1 == chars)
                {
                    chars = data.Length;
                }
                
                parsedData = data.Substring(0, chars);
                // The field order is fixed: id, user, clients, encrypted seed, phone, url,
                // signature. For example, "7|ann|Win|s|p|h|sig" gives id "7" and signature "sig".
                switch (i)
                {
                    case 0:
                        id = parsedData;
                        break;
                    case 1:
                        user = parsedData;
                        break;
                    case 2:
                        clients = parsedData;
                        break;
                    case 3:
                        encryptedSeed = parsedData;
                        break;
                    case 4:
                        phone = parsedData;
                        break;
                    case 5:
                        url = parsedData;
                        break;
                    case 6:
                        signature = parsedData;
                        break;
                }

                // Only the first six passes cut the field and its '|' from the front of data. On
                // the seventh pass the signature ends at the next '|', so any text after it is
                // ignored.
                if (6 > i)
                {
                    data = data.Remove(0, chars + 1);
                }
            }

            return new ActivationInfo(rawData, id, user, clients, encryptedSeed, phone, url, signature);
        }
        #endregion
    }
}
