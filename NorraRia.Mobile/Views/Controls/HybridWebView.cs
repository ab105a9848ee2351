/*
 * Extends WebView with bindable Uri and Url strings, a ScriptToRun string and one slot for a
 * string callback. RegisterAction stores the callback, InvokeAction passes data to it, and Cleanup
 * clears it. Registering again replaces the previous callback. This class only stores Url, Uri and
 * ScriptToRun; it neither loads them nor runs the script itself.
 */
using System;
using Xamarin.Forms;

namespace NorraRia.Mobile.Views.Controls
{
    public class HybridWebView : WebView
    {
        public static readonly BindableProperty UriProperty = BindableProperty.Create(
            propertyName: "Uri",
            returnType: typeof(string),
            declaringType: typeof(HybridWebView),
            defaultValue: default(string),
            defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty UrlProperty = BindableProperty.Create(
            propertyName: "Url",
            returnType: typeof(string),
            declaringType: typeof(HybridWebView),
            defaultValue: default(string),
            defaultBindingMode: BindingMode.OneWay);


        /// <summary>
        /// Holds at most one callback; it is null before RegisterAction and after Cleanup.
        /// </summary>
        Action<string> action;


        public string Url
        {
            get { return (string)GetValue(UrlProperty); }
            set { SetValue(UrlProperty, value); }
        }

        public string Uri
        {
            get { return (string)GetValue(UriProperty); }
            set { SetValue(UriProperty, value); }
        }

        string _scriptToRun { get; set; }

        public string ScriptToRun
        {
            get
            {
                return _scriptToRun;
            }
            set
            {
                try
                {
                    // Assigning the same string again returns early and leaves the stored value as
                    // it is.
                    if (value == _scriptToRun)
                        return;


                    _scriptToRun = value;
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.ToString());
                }

            }
        }


        public void RegisterAction(Action<string> callback)
        {
            action = callback;
        }

        public void Cleanup()
        {
            action = null;
        }

        public void InvokeAction(string data)
        {
            // Calls with null data are dropped, and so are calls made when no callback is
            // registered, so a missing callback raises no exception.
            if (action == null || data == null)
            {
                return;
            }
            action.Invoke(data);
        }
    }
}
