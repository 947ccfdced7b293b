/*
 * Base for UI models that hold their view model and view. SendMessage and Close forward to View,
 * so View must be set before either is used.
 */
namespace Plugin.App.UI.Base
{
    internal abstract class BaseModel
    {
        public BaseViewModel ViewModel { get; set; }

        public IView View { get; set; }

        protected void SendMessage(string body, string title)
        {
            View.ShowMessage(body, title);
        }

        protected void Close()
        {
            View.Close();
        }
    }
}
