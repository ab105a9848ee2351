using System;

namespace NorraRia.Mobile.Classes.Navigation
{
    /// <summary>
    /// Names the view model type that a page shows; NavigationFrame creates the page for it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class RegisterViewModelAttribute : Attribute
    {
        public RegisterViewModelAttribute(Type viewModelType)
        {
            ViewModelType = viewModelType;
        }

        public Type ViewModelType { get; }
    }
}
