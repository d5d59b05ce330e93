/*
 * A window that keeps a static IsAlive flag while an instance is loaded. OnLoaded sets the flag
 * after base loading, and OnClosed clears it. On close, the window held in BaseWindow.LastWindow,
 * if there is one, is made topmost when it was not already and then activated. The constructor
 * makes the application's main window the owner.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Apps.UIHelper;
using BrivaVel;
using VM.Core;
using VM.PlatformSDKCS;
using System.ComponentModel;


namespace BrivaVel.ParamTab
{
    public partial class ParamsTabControl : VM.Controls.BaseWindow
    {
        /// <summary>
        /// The flag is static, so every instance shares it; closing any one of them clears it, even
        /// if another is still open.
        /// </summary>
        public static bool IsAlive = false;
        /// <summary>
        /// 重写窗口onClosed方法
        /// </summary>
        /// <param name="e"></param>
        override protected void OnClosed(EventArgs e)
        {
            bool topMost = false;
            var topWindow = VM.Controls.BaseWindow.LastWindow;
            // When LastWindow is null, only the flag is cleared.
            if (topWindow != null)
            {
                topMost = topWindow.Topmost;
                if (!topMost)
                    topWindow.Topmost = true;

                topWindow.Activate();

            }
            if (IsAlive)
                IsAlive = false;
        }

        public bool ShowImage { get; set; }
        /// <summary>
        /// 初始化
        /// </summary>
        public ParamsTabControl()
        {
            InitializeComponent();
            // With the main window as owner, WPF keeps this window above it and closes it along
            // with it.
            this.Owner = Application.Current.MainWindow;
        }
        /// <summary>
        /// 重载loading事件
        /// </summary>
        override protected void OnLoaded()
        {
            base.OnLoaded();
            if (!IsAlive)
                IsAlive = true;
        }

        /// <summary>
        /// 窗体加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {

        }
        /// <summary>
        /// 窗体关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BaseWindow_Closing(object sender, CancelEventArgs e)
        {

        }
    }
}
