/*
 * Copies a PasswordBox's text into whatever view model property this behavior's Password property
 * is bound to. On each PasswordChanged event the handler looks up that binding, finds the bound
 * property on the data item by reflection and writes the password there. Without a binding or a
 * matching property, nothing is written.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interactivity;

namespace Client.View
{
    /// <summary>
    /// Lets a PasswordBox's Password flow to a bound view model property. Updates run one way
    /// only, from the box to the source.
    /// </summary>
    public class PasswordBoxBindingBehavior : Behavior<PasswordBox>
    {
        public static readonly DependencyProperty PasswordProperty =
            DependencyProperty.Register("Password", typeof(string), typeof(PasswordBoxBindingBehavior));

        protected override void OnAttached()
        {
            AssociatedObject.PasswordChanged += OnPasswordBoxValueChanged;
        }

        public string Password
        {
            get => (string)GetValue(PasswordProperty);
            set => SetValue(PasswordProperty, value);
        }

        private void OnPasswordBoxValueChanged(object sender, RoutedEventArgs e)
        {
            BindingExpression exp = BindingOperations.GetBindingExpression(this, PasswordProperty);
            if (exp != null)
            {
                // The path is looked up as a single property name on the data item, so a dotted
                // path such as "Login.Password" finds no property and nothing is set.
                PropertyInfo property = exp.DataItem.GetType().GetProperty(exp.ParentBinding.Path.Path);
                if (property != null)
                    property.SetValue(exp.DataItem, AssociatedObject.Password, null);
            }
        }
    }
}
