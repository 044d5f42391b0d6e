using System.Xml;

namespace prileno.vSAL.vIDShared
{
    public class KeyfileBuilder
    {
        /// <summary>
        /// Reads the child elements ID, User, Clients, Seed, Phone and Url of the keyfile's root
        /// element. A missing element leaves its value as the caller set it.
        /// </summary>
        public static void GetData(string data, ref string id, ref string user, ref string clients, ref string seed, ref string phone, ref string url)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(data);

            XmlElement root = doc.DocumentElement;
            id = (root["ID"] != null) ? root["ID"].InnerText : id;
            user = (root["User"] != null) ? root["User"].InnerText : user;
            clients = (root["Clients"] != null) ? root["Clients"].InnerText : clients;
            seed = (root["Seed"] != null) ? root["Seed"].InnerText : seed;
            phone = (root["Phone"] != null) ? root["Phone"].InnerText : phone;
            url = (root["Url"] != null) ? root["Url"].InnerText : url;
        }
    }
}
