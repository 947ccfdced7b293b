/*
 * Code-behind for the editor window: it shows popups and an on-screen keyboard through the front's
 * IViewManager, minimizing the window while each is open and restoring it after. Tapping a text
 * box opens the keyboard titled after that box and writes the result back; clear buttons empty
 * three of the fields.
 */
using System.Windows;
using System.Windows.Input;
using Plugin.App.UI.Base;
using Resto.Front.Api.UI;

namespace Plugin.App.UI.Views
{
    public partial class AtolConfigEditorView : Window, IView
    {
        private readonly IViewManager _viewManager;
        
        public AtolConfigEditorView(IViewManager viewManager)
        {
            _viewManager = viewManager;
            InitializeComponent();
        }

        public void ShowMessage(string body, string title)
        {
            // ShowOkPopup runs between the minimize and the restore, so the window stays minimized
            // until that call returns.
            WindowState = WindowState.Minimized;
            _viewManager.ShowOkPopup(title, body);
            WindowState = WindowState.Normal;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void ClearInnTextBoxButton_Click(object sender, RoutedEventArgs e)
        {
            innTextBox.Text = null;
        }

        private void ClearEmailTextBoxButton_Click(object sender, RoutedEventArgs e)
        {
            emailTextBox.Text = null;
        }
        
        private void ClearAddressTextBoxButton_Click(object sender, RoutedEventArgs e)
        {
            addressTextBox.Text = null;
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void TextBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            WindowState = WindowState.Minimized;
            var textBox = (System.Windows.Controls.TextBox) sender;
            var textBoxName = textBox.Name;
            var textBoxContent = textBox.Text;
            string title;

            // Maps each known box name to a display title for the keyboard; an unknown box uses
            // its own name as title.
            switch (textBoxName)
            {
                case "loginTextBox":
                    title = "Логин";
                    break;
                case "pwdTextBox":
                    title = "Пароль";
                    break;
                case "groupCodeTextBox":
                    title = "Код группы";
                    break;
                case "emailTextBox":
                    title = "Email";
                    break;
                case "addressTextBox":
                    title = "Адрес оплаты";
                    break;
                case "innTextBox":
                    title = "ИНН";
                    break;
                case "providerPhoneTextBox":
                    title = "Телефон поставщика";
                    break;
                default:
                    title = textBoxName;
                    break;
            }
            
            // A null result from ShowKeyboard keeps the current text, so the box is not emptied.
            var content = _viewManager.ShowKeyboard(title, textBoxContent) ?? textBoxContent;
            textBox.Text = content;
            WindowState = WindowState.Normal;
        }

        /// <summary>
        /// The explicit IView members forward to Window's Show and ShowDialog.
        /// </summary>
        void IView.Show()
        {
            Show();
        }

        bool? IView.ShowDialog()
        {
            return ShowDialog();
        }
    }
}
