/*
 * Dialog windows that are found in the scene by type, with ModalPanel as the reusable message box.
 * Show fills its title and message and rewires its OK, cancel and close buttons before activating
 * it. AwardEntity holds the widgets and data of one award row.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Syrevia.Game
{
    public enum ModelStyle
    {
        DEFAULT
    }

    public class Dialog<T> : MonoBehaviour where T : Dialog<T>
    {
        /// <summary>
        /// The self-referencing type parameter lets each subclass return itself; the result is the
        /// first matching component in the scene, or null when there is none.
        /// </summary>
        public static T Instance()
        {
            return FindObjectOfType<T>();
        }
    }

    public class ModalPanel : Dialog<ModalPanel>
    {
        public ModelStyle Style;
        public float Opacity;
        public Text title;
        public Text message;
        public Button okButton;
        public Button cancelButton;
        public Button closeButton;

        public void Show(string msg)
        {
            // Shows a single button with the fixed label and no title; that button closes the
            // panel.
            Show(msg, string.Empty, false, "Đóng", ClosePanel);
        }

        public void Show(string msg, string title, bool closable, string okText, Action okAction)
        {
            // With a null cancel text the cancel button is hidden.
            Show(msg, title, closable, okText, null, okAction, null);
        }

        public void Show(string msg, string title, bool closable, string okText, string cancelText, Action okAction, Action cancelAction)
        {
            message.text = msg;
            this.title.text = title;
            SetButton(okButton, okText, okAction);
            SetButton(cancelButton, cancelText, cancelAction);
            SetButton(closeButton, closable ? "X" : null, ClosePanel);
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Precondition: the button's GameObject must carry a Text component for the label. The
        /// button is hidden when the text is null or empty. Replacing onClick drops the listeners
        /// of earlier Show calls, so one click never fires an old action. A hidden button still
        /// gets the listener.
        /// </summary>
        private void SetButton(Button button, string text, Action action)
        {
            button.GetComponent<Text>().text = text;
            button.gameObject.SetActive(!string.IsNullOrEmpty(text));
            button.onClick = new Button.ButtonClickedEvent();
            button.onClick.AddListener(action);
        }

        public void ClosePanel()
        {
            gameObject.SetActive(false);
        }
    }

    public class MenuDialog : Dialog<MenuDialog>
    {
        public void Show()
        {
            gameObject.SetActive(true);
        }
    }

    public class SettingDialog : Dialog<SettingDialog>
    {
    }

    public class GopYDialog : Dialog<GopYDialog>
    {
    }

    public class DisplayManager : MonoBehaviour
    {
    }

    public class AwardEntity : MonoBehaviour
    {
        public Text txtPrice;
        public Image icon;
        public Button button;
        public string commodityCode;
        public string description;
    }
}
