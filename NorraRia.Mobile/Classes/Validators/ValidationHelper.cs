/*
 * Pairs model properties with page properties by name through reflection, so the error labels need
 * no bindings.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Xamarin.Forms;

namespace NorraRia.Mobile.Classes.Validators
{
    public static class ValidationHelper
    {
        /// <summary>
        /// Checks the model's data annotations and shows each property's message in the page's
        /// "&lt;Property&gt;Error" label; true when all pass.
        /// </summary>
        public static bool IsFormValid(object model, Page page)
        {
            var results = new List<ValidationResult>();
            // Passing true checks every validation attribute, not only Required, and failures are
            // gathered in results instead of thrown.
            var isValid = Validator.TryValidateObject(model, new ValidationContext(model), results, true);

            foreach (var property in model.GetType().GetProperties())
            {
                // Only a public page property named after the model property plus "Error" that
                // holds a Label is used.
                if (!(page.GetType().GetProperty(property.Name + "Error")?.GetValue(page) is Label errorLabel))
                {
                    continue;
                }

                // Only the first message for a property is shown. With none, the label is emptied
                // and hidden, so an old message goes once the field passes.
                var result = results.FirstOrDefault(x => x.MemberNames.Contains(property.Name));
                errorLabel.Text = result?.ErrorMessage;
                errorLabel.IsVisible = result != null;
            }

            return isValid;
        }
    }
}
