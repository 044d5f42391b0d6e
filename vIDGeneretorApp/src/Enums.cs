namespace NorriTor.MobilePASS.Util
{
    public class Enums
    {
        /// <summary>
        /// The build variant; NorriTor comes first, so it is the default.
        /// </summary>
        public enum CustomBuild
        {
            NorriTor,
            TschechischeVersicherung
        }
    }
}
