/*
 * Configuration contract for an app: its name, identifiers, service endpoint, Firebase keys, and
 * logo and background layout. CustomSettings supplies no values itself, so a subclass must provide
 * each one.
 */
using Xamarin.Forms;

namespace NorraRia.Mobile.Model
{
    public interface ICustomSettings
    {
        string AppName { get; }
        string OnlinebookingIdentifier { get; }
        string DraroNixUrl { get; }
        string FirebaseApiKey { get; }
        string FirebaseAppId { get; }
        int IconSize { get; }
        bool RoundLogo { get; }
        LayoutOptions IconPosition { get; }
        Thickness IconMargin { get; }
        bool HasFixedBackgroundImageHeight { get; }
        int BackgroundImageHeight { get; }
    }
    /// <summary>
    /// Declares all eleven interface getters as abstract, so a concrete subclass has to override
    /// every one of them.
    /// </summary>
    public abstract class CustomSettings : ICustomSettings
    {
        public abstract string AppName { get; }
        public abstract string OnlinebookingIdentifier { get; }
        public abstract string DraroNixUrl { get; }
        public abstract string FirebaseApiKey { get; }
        public abstract string FirebaseAppId { get; }
        public abstract int IconSize { get; }
        public abstract bool RoundLogo { get; }
        public abstract LayoutOptions IconPosition { get; }
        public abstract Thickness IconMargin { get; }
        public abstract bool HasFixedBackgroundImageHeight { get; }
        public abstract int BackgroundImageHeight { get; }
    }
}
