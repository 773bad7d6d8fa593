/*
 * Validation attribute that rejects default or unusable values of a few known types and accepts
 * everything else.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Atom.Mvp.WebApi.Attributes
{
    public class NotEmptyAttribute : ValidationAttribute
    {
        public override bool IsValid(object value)
        {
            // Null and every type not listed below count as valid, so only present but empty
            // values are rejected.
            if (value != null)
            {
                if (value is string str)
                {
                    return !string.IsNullOrEmpty(str);
                }

                if (value is Guid guid)
                {
                    return guid != Guid.Empty;
                }

                if (value is int i)
                {
                    return i != 0;
                }

                // Only NaN and infinities fail; 0.0 passes, unlike an int 0.
                if (value is double d)
                {
                    return !double.IsNaN(d) && !double.IsInfinity(d);
                }

                if (value is DateTime time)
                {
                    return time != default(DateTime);
                }
            }

            return true;
        }

        public override string FormatErrorMessage(string name)
        {
            return "The field " + name + " is empty.";
        }
    }
}
