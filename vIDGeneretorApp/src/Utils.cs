namespace vIDGeneretorApp
{
    using System;
	using System.Windows.Forms;
	using System.Resources;
	using System.Reflection;
	using System.Text;
	using System.Xml;
    using System.Globalization;
    using NorriTor.MobilePASS.Util;

    public class Utils
    {
        /// <summary>
        /// This value goes into the ClientName component of the MobilePassAPI object.
        /// </summary>
        public static String CLIENT_NAME = "Win";

        public static Enums.CustomBuild CustomBuild { get; set; } 

        #region LOCALIZATION

        /// <summary>
        /// Get a localized string.
        /// </summary>
        public static String GetResource(String key)
        {
			// Each call creates a new manager over Strings and uses the current culture. A missing
			// key yields null.
			ResourceManager rm = new ResourceManager("vIDGeneretorApp.Properties.Strings", Assembly.GetExecutingAssembly());
            return rm.GetString(key, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Get the resource manager.
        /// </summary>
        public static ResourceManager GetResourceManager()
        {
            // This manager reads the Resources set, not the Strings set that GetResource uses.
            return new ResourceManager("vIDGeneretorApp.Properties.Resources", Assembly.GetExecutingAssembly());
        }

        #endregion //LOCALIZATION

        #region NETWORK

        /// <summary>
        /// Open the default website
        /// </summary>
        /// <param name="parent"></param>
        public static void OpenWebsite(Form parent)
        {
            // Build variants without a case here open nothing.
            switch (CustomBuild)
            {
                case Enums.CustomBuild.NorriTor:
                    Help.ShowHelp(parent, GetResource("productWebsite"));
                    break;

                case Enums.CustomBuild.TschechischeVersicherung:
                    Help.ShowHelp(parent, "http://www.insurer.example/");
                    break;
            }
        }

        #endregion //NETWORK

        #region FILE AND STRING UTILS 

        /// <summary>
        /// Encodes the specified string to be able to be sent over HTTP
        /// </summary>
        /// <param name="toEncode"></param>
        /// <returns></returns>
        public static String EncodeBase64(String toEncode)
		{
			byte[] inputBytes = Encoding.UTF8.GetBytes(toEncode);
			return Convert.ToBase64String(inputBytes);
		}

        /// <summary>
        /// Decodes the specified string from base64 to UTF-8 text
        /// </summary>
        /// <param name="encodedData"></param>
        /// <returns></returns>
        public static String DecodeBase64(String encodedData)
		{
			// Text that is not valid base64 throws FormatException, and null throws
			// ArgumentNullException.
			byte[] inputBytes = Convert.FromBase64String(encodedData);
			return Encoding.UTF8.GetString(inputBytes);
		}

        /// <summary>
        /// Returns if the string is valid XML
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsValidXml(String value)
		{
			try
			{
				// Null or empty text counts as not XML without parsing.
				if ( !String.IsNullOrEmpty(value)) 
				{
					XmlDocument doc = new XmlDocument();
					// With no resolver, external entities and DTD references in the text are not
					// fetched while parsing.
					doc.XmlResolver = null;
					doc.LoadXml(value);
					return true;
				}

				return false;
			}
			catch (XmlException)
			{
				// Only XmlException is caught. Any other exception from parsing reaches the
				// caller.
				return false;
			}
		}

		#endregion //FILE AND STRING UTILS
    }
}
