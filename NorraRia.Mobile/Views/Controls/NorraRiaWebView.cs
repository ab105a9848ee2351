/*
 * A view that carries a bindable Uri string and at most one string callback. RegisterAction
 * replaces any earlier callback, Cleanup drops it, and InvokeAction forwards data to it, doing
 * nothing when no callback is set or the data is null.
 */
using System;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace NorraRia.Mobile.Views.Controls
{
    
    
        public class NorraRiaWebView : View
        {
            public static readonly BindableProperty UriProperty =
                BindableProperty.Create(
                    propertyName: "Uri",
                    returnType: typeof(string),
                    declaringType: typeof(NorraRiaWebView),
                    defaultValue: default(string));

            /// <summary>
            /// Null until RegisterAction and again after Cleanup.
            /// </summary>
            private Action<string> action;

            public string Uri
            {
                get => (string) GetValue(UriProperty);
                set => SetValue(UriProperty, value);
            }

            public void RegisterAction(Action<string> callback)
            {
                this.action = callback;
            }

            public void Cleanup()
            {
                this.action = null;
            }

            public void InvokeAction(string data)
            {
                if (this.action == null || data == null)
                {
                    return;
                }
                this.action.Invoke(data);

            }

        }
    
}
