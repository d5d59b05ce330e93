/*
 * Shows a password either masked in a PasswordBox or as plain text in a TextBox, with only one of
 * the two visible at a time. The Password dependency property holds the shared value, and its
 * change callback writes it into both boxes. When either box loses focus, its text is copied back
 * into Password and OnPasswordChange is raised. IfShowPassword swaps which box is visible and
 * carries the current text across.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Apps.XmlUI.ParamTabControl
{
    /// <summary>
    /// PasswordTextBox.xaml 的交互逻辑
    /// </summary>
    public partial class PasswordTextBox : UserControl
    {
        public PasswordTextBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Defaults to "" and registers PasswordChangeCallBack, so every change to the value is
        /// pushed into both inner boxes.
        /// </summary>
        public static readonly DependencyProperty PasswordProperty = DependencyProperty.Register("Password", typeof(string), typeof(PasswordTextBox),
           new PropertyMetadata("", new PropertyChangedCallback(PasswordChangeCallBack)));

        public string Password
        {
            get { return (string)GetValue(PasswordProperty); }
            set { SetValue(PasswordProperty, value); }
        }


        private bool ifShowPassword = false;
        public bool IfShowPassword
        {
            get 
            {
                return this.ifShowPassword;
            }
            set 
            {
                // Acts only on a real change, and copies from the box being hidden into the one
                // being shown. For example, if "abc" is typed while masked, setting true copies
                // "abc" into textBox before it appears.
                if (this.ifShowPassword != value) 
                {
                    if (value) 
                    {                      
                        this.textBox.Text = this.passwordBox.Password;                
                        this.textBox.Visibility = System.Windows.Visibility.Visible;
                        this.passwordBox.Visibility = System.Windows.Visibility.Hidden;
                    }
                    else 
                    {
                        this.passwordBox.Password = this.textBox.Text;
                        this.textBox.Visibility = System.Windows.Visibility.Hidden;
                        this.passwordBox.Visibility = System.Windows.Visibility.Visible;
                    }
                    this.ifShowPassword = value;
                }
            }
        }

        /// <summary>
        /// Raised by text_LostFocus with this control as sender and null event arguments.
        /// </summary>
        public delegate void PasswordChange(object sender, RoutedPropertyChangedEventArgs<double> e);
        public event PasswordChange OnPasswordChange;

        private void text_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Marking Space as handled in the preview stage stops spaces from being entered.
            if (e.Key == Key.Space) 
            {
                e.Handled = true;
            }
        }

        private void text_LostFocus(object sender, RoutedEventArgs e)
        {
            string psd = "";

            // The sender decides which box is read; any other sender leaves psd as "", which
            // clears Password.
            if (sender is PasswordBox)
            {
                psd = (sender as PasswordBox).Password;
            }
            else if (sender is TextBox)
            {
                psd = (sender as TextBox).Text;
            }

            // Changing Password runs the callback, which also updates the box that was not edited.
            this.Password = psd;
            if (this.OnPasswordChange != null)
            {
                this.OnPasswordChange(this, null);
            }
        }

        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = false;
        }

        private static void PasswordChangeCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Assumes d is a PasswordTextBox, the property's registered owner type.
            PasswordTextBox pb = d as PasswordTextBox;
            pb.DoPasswordChangeCallBack();
        }
        private void DoPasswordChangeCallBack()
        {
            this.passwordBox.Password = this.Password;
            this.textBox.Text = this.Password;
        }
    }
}
