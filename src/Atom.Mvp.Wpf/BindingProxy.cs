/*
 * Freezable that holds one bindable object in its Data dependency property.
 */
using System.Windows;

namespace Atom.Mvp.Wpf
{
    /// <summary>
    /// Proxy for the binding.
    /// </summary>
    public class BindingProxy : Freezable
    {
        /// <summary>
        /// Freezable calls this to create new instances, for example when the proxy is cloned.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new BindingProxy();
        }

        public object Data
        {
            get => GetValue(DataProperty);
            set => SetValue(DataProperty, value);
        }

        public static readonly DependencyProperty DataProperty = DependencyProperty.Register(nameof(Data), typeof(object), typeof(BindingProxy), new UIPropertyMetadata());
    }
}
