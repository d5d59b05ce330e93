/*
 * Provides a modal WPF message box with a static API: callers pass text, an optional title, owner,
 * button set and icon, and get back the button that closed the window. Each public Show overload
 * works the same way: build the text, return early in SDK mode, build a window through one of the
 * private constructors, and call the private ShowDialog, either on the calling thread or through
 * the application dispatcher. Each constructor stores the message, buttons and icon before calling
 * Initialize, which reads them to choose the visible buttons and the image. A button click sets
 * the private DialogResult property, and that setter closes the window. A static counter tracks
 * how many dialogs are open, and a shared static timer closes the box after a delay in the
 * auto-close overload.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using System.Management;

using VM.Utility;
using System.Threading;

namespace VM.Controls
{
    /// <summary>
    /// DorderixMessageBox.xaml 的交互逻辑
    /// </summary>
    public partial class DorderixMessageBox : BaseWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// Box created by the auto-close Show overload; CloseTimer_Elapsed reads this field to find
        /// the window to close and then clears it.
        /// </summary>
        private static DorderixMessageBox messageBox;
        /// <summary>
        /// One timer is reused by every auto-close call; only its Interval changes between calls.
        /// </summary>
        private static System.Timers.Timer closeTimer;
        /// <summary>
        /// Backing field for Message; the constructors set it before Initialize reads it.
        /// </summary>
        private string _message;
        #region 获取进程命令行
        /// <summary>
        /// Runs a WMI query against Win32_Process for the given process id and collects the
        /// CommandLine value of each row. A process that no longer exists gives an empty list, and
        /// a row whose command line is not readable adds a null entry.
        /// </summary>
        private static IEnumerable<string> GetCommandLines(int id)
        {
            var lines = new List<String>();
            // The id is formatted into the query text, so each call builds a fresh searcher; the
            // using blocks dispose the searcher and the result collection before the list is
            // returned.
            using(var mos = new ManagementObjectSearcher(string.Format("select CommandLine from Win32_Process where ProcessID={0}", id)))
            {
                using(var moc = mos.Get())
                {
                    foreach (var mo in moc)
                    {
                        lines.Add((string)mo["CommandLine"]);
                    }
                }
            }
            return lines;
        }
        #endregion
        /// <summary>
        /// Every Show and CreateMessageBox overload checks this first. While it returns false, the
        /// SDK branches are never taken and a window is always built.
        /// </summary>
        private static bool IsSdkMode()
        {
            return false;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged on every assignment, even if the value is unchanged. The
        /// constructors assign it before the window has loaded.
        /// </summary>
        public string Message
        {
            get { return _message; }
            set
            {
                _message = value;
                if(PropertyChanged!=null)
                {
                    PropertyChanged(this,new PropertyChangedEventArgs("Message"));
                }
            }
        }
        #region Show 弹框 默认Button
        /// <summary>
        /// Looks up a localized string by key. When the lookup returns null the input comes back as
        /// it is, so text that is not a key can pass through safely: MsgFindResoure("Disk full")
        /// returns "Disk full" if no entry has that key.
        /// </summary>
        public static string MsgFindResoure(string strMsg)
        {
            string strReturnMsg="";
            var obj = Apps.Localization.AppLocalizationService.GetLang(strMsg);
            if (obj != null)
            {
                strReturnMsg = obj.ToString();
            }
            else
            {
                strReturnMsg = strMsg;
            }
            return strReturnMsg;
        }

        /// <summary>
        /// Message only, default buttons and icon. Any DialogResult this class produces is returned
        /// as is.
        /// </summary>
        public static DialogResult Show(string strMsg)
        {
            var strtemp=strMsg;
            if (IsSdkMode())
            {
                return DialogResult.SDKModel;
            }
            // Without a WPF Application, for example when hosted from another kind of process, the
            // window is built and shown on the calling thread with no owner, and that thread must
            // be STA.
            if (Application.Current == null)
            {
                return new DorderixMessageBox(strtemp).ShowDialog();
            }
            // Dispatcher.Invoke runs the lambda on the UI thread and blocks the caller until the
            // dialog closes, so the result can be returned directly to a worker thread.
            return Application.Current.Dispatcher.Invoke(()=>
                {
                    // The main window becomes the owner only if it exists and is active; otherwise
                    // the box has no owner.
                    return new DorderixMessageBox(strtemp) { Owner = Application.Current == null ? null : Application.Current.MainWindow == null ? null : Application.Current.MainWindow.IsActive? Application.Current.MainWindow : null }.ShowDialog();
                });
        }

        /// <summary>
        /// Aggregate with no seed throws on an empty array, and a single element comes back
        /// untranslated because the lambda never runs. With ["a","b","c"] it computes
        /// MsgFindResoure("a")+MsgFindResoure("b"), then passes that joined result back through
        /// MsgFindResoure before appending MsgFindResoure("c").
        /// </summary>
        public static DialogResult Show(string[] strArrMsg)
        {
            string temp = strArrMsg.Aggregate((first, next) => MsgFindResoure(first) + MsgFindResoure(next));
            return Show(temp);
       }

        /// <summary>
        /// Same flow as the message-only overload, with the chosen button set passed to the
        /// constructor.
        /// </summary>
        public static DialogResult Show(string strMsg, MessageButtons messageButtons)
        {
            var strtemp = strMsg;
            if (IsSdkMode())
            {
                return DialogResult.SDKModel;
            }
            if (Application.Current == null)
            {
                return new DorderixMessageBox(strtemp, messageButtons).ShowDialog();
            }
            return Application.Current.Dispatcher.Invoke(()=>
                {
                    return new DorderixMessageBox(strtemp, messageButtons) { Owner = Application.Current == null ? null : Application.Current.MainWindow == null ? null : Application.Current.MainWindow.IsActive ? Application.Current.MainWindow : null }.ShowDialog();
                });
        }

        /// <summary>
        /// Joins the array the same way as Show(string[]) and then shows it with the given buttons.
        /// </summary>
        public static DialogResult Show(string[] strArrMsg, MessageButtons messageButtons)
        {
            string temp = strArrMsg.Aggregate((first, next) => MsgFindResoure(first) + MsgFindResoure(next));
            return Show(temp, messageButtons);
        }

        #endregion

        #region Show 弹框 带Button
        /// <summary>
        /// Message, buttons and icon; the window has no title and its owner is the active main
        /// window.
        /// </summary>
        public static DialogResult Show(string strMsg, MessageButtons messageButtons, MessageIcons icons)
        {
            var strtemp = strMsg;
            if (IsSdkMode())
            {
                return DialogResult.SDKModel;
            }

            if (Application.Current == null)
            {
                return new DorderixMessageBox(strtemp, messageButtons, icons).ShowDialog();
            }
            return Application.Current.Dispatcher.Invoke(()=>
                {
                    return new DorderixMessageBox(strtemp, messageButtons, icons) { Owner = Application.Current == null ? null : Application.Current.MainWindow == null ? null : Application.Current.MainWindow.IsActive ? Application.Current.MainWindow : null }.ShowDialog();
                });
        }

        /// <summary>
        /// Array version of the overload above, using the same Aggregate translation.
        /// </summary>
        public static DialogResult Show(string[] strArrMsg, MessageButtons messageButtons, MessageIcons icons)
        {
            string temp = strArrMsg.Aggregate((first, next) => MsgFindResoure(first) + MsgFindResoure(next));
            return Show(temp, messageButtons, icons);
        }

        #endregion

        #region Show 弹框  无button
        /// <summary>
        /// The only overload that looks at the thread's apartment state. isTranslate runs the
        /// message through MsgFindResoure first; the title stays empty.
        /// </summary>
        public static DialogResult Show(string strMsg, MessageIcons icons, bool isTranslate=false)
        {
            var strtemp = strMsg;
            if (isTranslate)
            {
                 strtemp = MsgFindResoure(strMsg);
            }
            if (IsSdkMode())
            {
                return DialogResult.SDKModel;
            }

            // WPF windows need an STA thread. On any other thread the box is sent to the
            // dispatcher, or, with no Application, shown as a system MessageBox.
            if (Thread.CurrentThread.GetApartmentState() != ApartmentState.STA)
            {
                if (Application.Current == null)
                {
                    // This fallback shows strMsg rather than strtemp, so a translation from
                    // isTranslate is not used, and it always reports Ok.
                    MessageBox.Show(strMsg);
                    return DialogResult.Ok;
                }
               
                return Application.Current.Dispatcher.Invoke(()=>
                {
                    return new DorderixMessageBox(strtemp, icons) { Owner = Application.Current.MainWindow == null ? null : Application.Current.MainWindow.IsActive ? Application.Current.MainWindow : null }.ShowDialog();
                });
            }
            // The calling thread is already STA, so the window is created and shown here directly,
            // with no owner.
            return new DorderixMessageBox(strtemp, icons).ShowDialog();
        }

        //创建消息弹框，不显示
        public static DorderixMessageBox CreateMessageBox(string strMsg, MessageIcons icons)
        {
            // Builds the window without showing it, so the caller decides when to call ShowDialog;
            // in SDK mode null comes back instead.
            var strtemp = strMsg;
            if (IsSdkMode())
            {
                return null;
            }

            if (Application.Current == null)
            {
                return new DorderixMessageBox(strtemp, icons);
            }
            // Construction is also sent to the dispatcher, so the window belongs to the UI thread
            // and must be shown from that thread.
            return Application.Current.Dispatcher.Invoke(()=>
            {
                return new DorderixMessageBox(strtemp, icons)
                {
                    Owner = Application.Current == null ? null : Application.Current.MainWindow == null ? null : Application.Current.MainWindow.IsActive ? Application.Current.MainWindow : null
                };
            });
         }
         public static DorderixMessageBox CreateMessageBox( string[] strArrMsg, MessageIcons icons)
        {
            // Array version of CreateMessageBox; it has the same empty-array and single-element
            // behaviour as the other Aggregate overloads.
            string temp = strArrMsg.Aggregate((first, next) => MsgFindResoure(first) + MsgFindResoure(next));
            return CreateMessageBox(temp, icons);
        }
        
        //创建带有按钮的弹框
         public static DorderixMessageBox CreateMessageBox(string strMsg, MessageIcons icons, MessageButtons messageButtons)
        {
            // Same as the icon-only CreateMessageBox but also passes the button set; the
            // auto-close Show uses this overload.
            var strtemp = strMsg;
            if (IsSdkMode())
            {
                return null;
            }

            if (Application.Current == null)
            {
                return new DorderixMessageBox(strtemp, messageButtons, icons);
            }
            return Application.Current.Dispatcher.Invoke(()=>
            {
                return new DorderixMessageBox(strtemp, messageButtons, icons)
                {
                    Owner = Application.Current == null ? null : Application.Current.MainWindow == null ? null : Application.Current.MainWindow.IsActive ? Application.Current.MainWindow : null
                };
            });
         }

         /// <summary>
         /// Unlike the Aggregate overloads, this concatenates the array as it is, with no
         /// translation, and an empty array gives an empty message that hides the text block.
         /// </summary>
         public static DialogResult Show(string[] strArrMsg, MessageIcons icons)
         {
             string strtemp = "";
             foreach (string str in strArrMsg)
             {
                 strtemp += str;
             }

             if (IsSdkMode())
             {
                 return DialogResult.SDKModel;
             }

             if (Application.Current == null)
             {
                 return new DorderixMessageBox(strtemp, icons).ShowDialog();
             }
             return Application.Current.Dispatcher.Invoke(() =>
           {
               return new DorderixMessageBox(strtemp, icons) { Owner = Application.Current == null ? null : Application.Current.MainWindow == null ? null : Application.Current.MainWindow.IsActive ? Application.Current.MainWindow : null }.ShowDialog();
           });
         }
        #endregion

        #region Show 指定Owner 带title
        /// <summary>
        /// The owner is used only if it is active; an inactive or null owner leaves the box without
        /// one. The title is shown as given.
        /// </summary>
        public static DialogResult Show(Window owner, string title, string strMsg)
        {
            var strtemp = strMsg;
            var strtitemp = title;
            if (IsSdkMode())
            {
                return DialogResult.SDKModel;
            }

            if (Application.Current == null)
            {
                return new DorderixMessageBox(strtemp) { Title = strtitemp, Owner = owner == null ? null : owner.IsActive ? owner : null }.ShowDialog();
            }
            return Application.Current.Dispatcher.Invoke(()=>
            {
                return new DorderixMessageBox(strtemp) { Title = strtitemp, Owner = owner == null ? null : owner.IsActive ? owner : null }.ShowDialog();
            });
        }
        /// <summary>
        /// Translates the title and joins the message array, then falls through to the string
        /// overload above.
        /// </summary>
        public static DialogResult Show(Window owner, string title, string[] strArrMsg)
        {
            var strTitle = MsgFindResoure(title);
            string strMessage = strArrMsg.Aggregate((first, next) => MsgFindResoure(first) + MsgFindResoure(next));
            return Show(owner, strTitle, strMessage);
        }
        #endregion

        #region Show 指定Owner 带title 带Button
        /// <summary>
        /// Owner, title and buttons; the dialog is built and shown on the UI thread when an
        /// Application exists.
        /// </summary>
        public static DialogResult Show(Window owner, string title, string strMsg, MessageButtons messageButtons)
        {
            var strtemp = strMsg;
            var strtitemp = title;
            if (IsSdkMode())
            {
                return DialogResult.SDKModel;
            }

            if (Application.Current == null)
            {
                return new DorderixMessageBox(strtemp, messageButtons) { Title = strtitemp, Owner = owner == null ? null : owner.IsActive ? owner : null }.ShowDialog();
            }
            return Application.Current.Dispatcher.Invoke(()=>
            {
                return new DorderixMessageBox(strtemp, messageButtons) { Title = strtitemp, Owner = owner == null ? null : owner.IsActive ? owner : null }.ShowDialog();
            });
        }
        /// <summary>
        /// Array form: the title and each message part go through MsgFindResoure before display.
        /// </summary>
        public static DialogResult Show(Window owner, string title, string[] strArrMsg, MessageButtons messageButtons)
        {
            var strTitle = MsgFindResoure(title);
            string strMessage = strArrMsg.Aggregate((first, next) => MsgFindResoure(first) + MsgFindResoure(next));
            return Show(owner, strTitle, strMessage, messageButtons);
        }

        #endregion

        #region Show 指定Owner 带title 带Button 带Icons
        /// <summary>
        /// Owner, title, buttons and icon, using the full three-argument constructor.
        /// </summary>
        public static DialogResult Show(Window owner, string title, string strMsg, MessageButtons messageButtons, MessageIcons icons)
        {
            var strtemp = strMsg;
            var strtitemp = title;
            if (IsSdkMode())
            {
                return DialogResult.SDKModel;
            }

            if (Application.Current == null)
            {
                return new DorderixMessageBox(strtemp, messageButtons, icons) { Title = strtitemp, Owner = owner == null ? null : owner.IsActive ? owner : null }.ShowDialog();
            }
            return Application.Current.Dispatcher.Invoke(()=>
            {
                return new DorderixMessageBox(strtemp, messageButtons, icons) { Title = strtitemp, Owner = owner == null ? null : owner.IsActive ? owner : null }.ShowDialog();
            });
        }

        /// <summary>
        /// Array form of the overload above, translating the title and message parts.
        /// </summary>
        public static DialogResult Show(Window owner, string title, string[] strArrMsg, MessageButtons messageButtons, MessageIcons icons)
        {
            var strTitle = MsgFindResoure(title);
            string strMessage = strArrMsg.Aggregate((first, next) => MsgFindResoure(first) + MsgFindResoure(next));
            return Show(owner, strTitle, strMessage, messageButtons, icons);
        }
        #endregion

        #region Show 指定Owner 带title 带Icon 不带Button
        /// <summary>
        /// Owner, title and icon; no button set is passed, so _buttons keeps its default value.
        /// </summary>
        public static DialogResult Show(Window owner, string title, string strMsg, MessageIcons icons)
        {
            var strtemp = strMsg;
            var strtitemp = title;
            if (IsSdkMode())
            {
                return DialogResult.SDKModel;
            }

            if (Application.Current == null)
            {
                return new DorderixMessageBox(strtemp, icons) { Title = strtitemp, Owner = owner == null ? null : owner.IsActive ? owner : null }.ShowDialog();
            }
            return Application.Current.Dispatcher.Invoke(()=>
            {
                return new DorderixMessageBox(strtemp, icons) { Title = strtitemp, Owner = owner == null ? null : owner.IsActive ? owner : null }.ShowDialog();
            });
        }
        /// <summary>
        /// Translates the title and joins the message parts before showing with the icon.
        /// </summary>
        public static DialogResult Show(Window owner, string title, string[] strArrMsg, MessageIcons icons)
        {
            var strTitle = MsgFindResoure(title);
            string strMessage = strArrMsg.Aggregate((first, next) => MsgFindResoure(first) + MsgFindResoure(next));
            return Show(owner, strTitle, strMessage, icons);
        }
        #endregion

        #region Show  带title
        /// <summary>
        /// Title and message only. With no Application the box is shown without an owner, and
        /// otherwise the active main window owns it.
        /// </summary>
        public static DialogResult Show(string title, string strMsg)
        {
            var strtemp = strMsg;
            var strtitemp = title;
            if (IsSdkMode())
            {
                return DialogResult.SDKModel;
            }

            if (Application.Current == null)
            {
                return new DorderixMessageBox(strtemp) { Title = strtitemp }.ShowDialog();
            }
            return Application.Current.Dispatcher.Invoke(()=>
            {
                return new DorderixMessageBox(strtemp) { Title = strtitemp, Owner = Application.Current == null ? null : Application.Current.MainWindow == null ? null : Application.Current.MainWindow.IsActive ? Application.Current.MainWindow : null }.ShowDialog();
            });
        }

         /// <summary>
         /// Array form: translates the title and each part, then calls the title-and-message
         /// overload.
         /// </summary>
         public static DialogResult Show(string title, string[] strArrMsg)
         {
             var strTitle = MsgFindResoure(title);
               string strMessage = strArrMsg.Aggregate((first, next) => MsgFindResoure(first) + MsgFindResoure(next));
             return  Show(strTitle, strMessage);
         }
        #endregion

        #region Show  带title 带Button
        /// <summary>
        /// Title, message and buttons, using the two-argument constructor plus a Title initializer.
        /// </summary>
        public static DialogResult Show(string title, string strMsg, MessageButtons messageButtons)
        {
            var strtemp = strMsg;
            var strtitemp = title;
            if (IsSdkMode())
            {
                return DialogResult.SDKModel;
            }

            if (Application.Current == null)
            {
                return new DorderixMessageBox(strtemp, messageButtons) { Title = strtitemp }.ShowDialog();
            }
            return Application.Current.Dispatcher.Invoke(()=>
            {
                return new DorderixMessageBox(strtemp, messageButtons) { Title = strtitemp, Owner = Application.Current == null ? null : Application.Current.MainWindow == null ? null : Application.Current.MainWindow.IsActive ? Application.Current.MainWindow : null }.ShowDialog();
            });
            
        }
        /// <summary>
        /// Array form of the title-and-buttons overload.
        /// </summary>
        public static DialogResult Show(string title, string[] strArrMsg, MessageButtons messageButtons)
        {
            var strTitle = MsgFindResoure(title);
            string strMessage = strArrMsg.Aggregate((first, next) => MsgFindResoure(first) + MsgFindResoure(next));
            return Show(strTitle, strMessage, messageButtons);
        }

        #endregion
        #region Show  带title 带Button 带Icon
        /// <summary>
        /// isTranslate translates both message and title. isShowInThread skips the dispatcher so
        /// the box belongs to the calling thread, which must then be STA; in that case no owner is
        /// set.
        /// </summary>
        public static DialogResult Show(string title, string strMsg, MessageButtons messageButtons, MessageIcons icons, bool isTranslate = false,bool isShowInThread = false)
        {
            var strtemp = strMsg;
            var strtitemp = title;
            if (isTranslate)
            {
               strtemp = MsgFindResoure(strMsg);
                strtitemp = MsgFindResoure(title);
            }

            if (IsSdkMode())
            {
                return DialogResult.SDKModel;
            }

            if (Application.Current == null || isShowInThread)
            {
                return new DorderixMessageBox(strtemp, messageButtons, icons) { Title = strtitemp }.ShowDialog();
            }
            return Application.Current.Dispatcher.Invoke(()=>
            {
                return new DorderixMessageBox(strtemp, messageButtons, icons) { Title = strtitemp, Owner = Application.Current == null ? null : Application.Current.MainWindow == null ? null : Application.Current.MainWindow.IsActive ? Application.Current.MainWindow : null }.ShowDialog();
            });
        }

        /// <summary>
        /// Yes/No question box whose two button captions can be replaced. Custom captions apply
        /// only when exactly two are given, so one or three entries keep the default captions, and
        /// a null array throws in Count().
        /// </summary>
        public static DialogResult Show(string title,string strMsg,string[] buttonsContent,bool isShowInThread=false)
        {
            var strmsgtemp = strMsg;
            var strtitletemp = title;
            if (IsSdkMode())
            {
                return DialogResult.SDKModel;
            }
            // Shared factory so both the direct and the dispatcher path build the window the same
            // way; it is invoked on the thread that will own the window.
            Func<DorderixMessageBox> create = () =>
            {
                DorderixMessageBox messageBox = new DorderixMessageBox(strmsgtemp, MessageButtons.YesOrNo, MessageIcons.Question) { Title = strtitletemp };
                if (buttonsContent.Count() == 2)
                {
                    messageBox.YesBtn.Content = buttonsContent[0];
                    messageBox.NoBtn.Content = buttonsContent[1];
                }
                return messageBox;
            };
            if(Application.Current==null||isShowInThread)
            {
                return create().ShowDialog();
            }
            return Application.Current.Dispatcher.Invoke(()=>
            {
                DorderixMessageBox messageBox = create();
                // The owner is assigned after creation, inside the dispatcher call, and only the
                // active main window is accepted.
                messageBox.Owner = Application.Current == null ? null : Application.Current.MainWindow == null ? null : Application.Current.MainWindow.IsActive ? Application.Current.MainWindow : null;
                return messageBox.ShowDialog();
            });
        }

        /// <summary>
        /// The seeded Aggregate returns "" for an empty array instead of throwing, and it joins the
        /// parts without translation.
        /// </summary>
        public static DialogResult Show(string title, string[] messages, MessageButtons messageButtons, MessageIcons icons)
        {
            var strMsg = messages.Aggregate("", (current, msg) => current + msg);
            return Show(title, strMsg, messageButtons, icons);
        }

        #endregion
        #region Show  带title 带Icon
        /// <summary>
        /// Title, message and icon; isTranslate applies MsgFindResoure to both strings before
        /// display.
        /// </summary>
        public static DialogResult Show(string title, string strMsg, MessageIcons icons, bool isTranslate = false)
        {
            var strtemp = strMsg;
            var strtitemp = title;
            if (isTranslate)
            {
                strtemp = MsgFindResoure(strMsg);
                strtitemp = MsgFindResoure(title);
            }
            if (IsSdkMode())
            {
                return DialogResult.SDKModel;
            }
            if (Application.Current == null)
            {
                return new DorderixMessageBox(strtemp, icons) { Title = strtitemp }.ShowDialog();
            }
            return Application.Current.Dispatcher.Invoke(() =>
            {
                return new DorderixMessageBox(strtemp, icons) { Title = strtitemp, Owner = Application.Current == null ? null : Application.Current.MainWindow == null ? null : Application.Current.MainWindow.IsActive ? Application.Current.MainWindow : null }.ShowDialog();
            });
        }

        /// <summary>
        /// Concatenates the parts and uses the title as given, with no translation of either.
        /// </summary>
        public static DialogResult Show(string title, string[] strArrMsg, MessageIcons icons)
        {
            string strtemp = "";
            foreach (string str in strArrMsg)
            {
                strtemp += str;
            }
            var strtitemp = title;
            if (IsSdkMode())
            {
                return DialogResult.SDKModel;
            }
            if (Application.Current == null)
            {
                return new DorderixMessageBox(strtemp, icons) { Title = strtitemp }.ShowDialog();
            }
            return Application.Current.Dispatcher.Invoke(()=>
                {
                    return new DorderixMessageBox(strtemp, icons) { Title = strtitemp, Owner = Application.Current == null ? null : Application.Current.MainWindow == null ? null : Application.Current.MainWindow.IsActive ? Application.Current.MainWindow : null }.ShowDialog();
                });
        }
        #endregion
        #region Show  指定Owner
        /// <summary>
        /// Owner and message only; the owner must be active or the box has no owner.
        /// </summary>
        public static DialogResult Show(Window owner, string strMsg)
        {
            var strtemp = strMsg;
            if (IsSdkMode())
            {
                return DialogResult.SDKModel;
            }

            if (Application.Current == null)
            {
                return new DorderixMessageBox(strtemp) { Owner = owner == null ? null : owner.IsActive ? owner : null }.ShowDialog();
            }
            return Application.Current.Dispatcher.Invoke(()=>
                {
                    return new DorderixMessageBox(strtemp) { Owner = owner == null ? null : owner.IsActive ? owner : null }.ShowDialog();
                });
        }

        /// <summary>
        /// Translates and joins the parts with Aggregate, then calls the owner-and-message
        /// overload.
        /// </summary>
        public static DialogResult Show(Window owner, string[] strArrMsg)
        {
            string strmsg = strArrMsg.Aggregate((first, next) => MsgFindResoure(first) + MsgFindResoure(next));
            return Show(owner, strmsg);
        }
        #endregion

        #region Show  指定Owner 带 button
        /// <summary>
        /// Owner, message and buttons.
        /// </summary>
        public static DialogResult Show(Window owner, string strMsg, MessageButtons messageButtons)
        {
            var strtemp = strMsg;
            if (IsSdkMode())
            {
                return DialogResult.SDKModel;
            }

            if (Application.Current == null)
            {
                return new DorderixMessageBox(strtemp, messageButtons) { Owner = owner == null ? null : owner.IsActive ? owner : null }.ShowDialog();
            }
            return Application.Current.Dispatcher.Invoke(()=>
                {
                    return new DorderixMessageBox(strtemp, messageButtons) { Owner = owner == null ? null : owner.IsActive ? owner : null }.ShowDialog();
                });
        }

        /// <summary>
        /// Array form of the owner-and-buttons overload.
        /// </summary>
        public static DialogResult Show(Window owner, string[] strArrMsg, MessageButtons messageButtons)
        {
            string strmsg = strArrMsg.Aggregate((first, next) => MsgFindResoure(first) + MsgFindResoure(next));
            return Show(owner, strmsg, messageButtons);
        }

        #endregion
        #region Show  指定Owner 带 button 带icon
        /// <summary>
        /// Owner, message, buttons and icon; no title is set.
        /// </summary>
        public static DialogResult Show(Window owner, string strMsg, MessageButtons messageButtons, MessageIcons icons)
        {
            var strtemp = strMsg;
            if (IsSdkMode())
            {
                return DialogResult.SDKModel;
            }

            if (Application.Current == null)
            {
                return new DorderixMessageBox(strtemp, messageButtons, icons) { Owner = owner == null ? null : owner.IsActive ? owner : null }.ShowDialog();
            }
            return Application.Current.Dispatcher.Invoke(()=>
            {
                return new DorderixMessageBox(strtemp, messageButtons, icons) { Owner = owner == null ? null : owner.IsActive ? owner : null }.ShowDialog();
            });
        }

        /// <summary>
        /// Array form; an empty array throws inside Aggregate before any window is built.
        /// </summary>
        public static DialogResult Show(Window owner, string[] strArrMsg, MessageButtons messageButtons, MessageIcons icons)
        {
            string strmsg = strArrMsg.Aggregate((first, next) => MsgFindResoure(first) + MsgFindResoure(next));
            return Show(owner, strmsg, messageButtons, icons);
        }

        #endregion
        #region Show  指定Owner 带 Icon(无Button)
        /// <summary>
        /// Owner, message and icon.
        /// </summary>
        public static DialogResult Show(Window owner, string strMsg, MessageIcons icons)
        {
            var strtemp = strMsg;
            if (IsSdkMode())
            {
                return DialogResult.SDKModel;
            }

            if (Application.Current == null)
            {
                return new DorderixMessageBox(strtemp, icons) { Owner = owner == null ? null : owner.IsActive ? owner : null }.ShowDialog();
            }
            return Application.Current.Dispatcher.Invoke(()=>
                {
                    return new DorderixMessageBox(strtemp, icons) { Owner = owner == null ? null : owner.IsActive ? owner : null }.ShowDialog();
                });
        }
        /// <summary>
        /// Array form of the owner-and-icon overload.
        /// </summary>
        public static DialogResult Show(Window owner, string[] strArrMsg, MessageIcons icons)
        {
            string strmsg = strArrMsg.Aggregate((first, next) => MsgFindResoure(first) + MsgFindResoure(next));
            return Show(owner, strmsg, icons);
        }
        #endregion


        #region 提示框自动关闭
        /// <summary>
        /// 提示框自动关闭
        /// </summary>
        /// <param name="strMsg">提示内容</param>
        /// <param name="icons">提示框Icon</param>
        /// <param name="messageButtons">提示框按钮</param>
        /// <param name="autoTimes">定时关闭时间，单位：ms</param>
        public static void Show(string strMsg, MessageIcons icons, MessageButtons messageButtons, uint autoTimes)
        {
            // Overwrites the shared field, so if a second auto-close box is opened while one is
            // showing, the timer will only close the newer one.
            messageBox = CreateMessageBox(strMsg, icons, messageButtons);
            // System.Timers.Timer rejects an interval of zero, so autoTimes must be at least 1 ms.
            if (closeTimer == null)
            {
                closeTimer = new System.Timers.Timer(autoTimes);
            }
            else
            {
                closeTimer.Interval = autoTimes;
            }

            // Null only in SDK mode; then the timer is configured but never started.
            if (messageBox != null)
            {
                // AutoReset false makes the timer fire once; CloseTimer_Elapsed also calls Stop.
                closeTimer.AutoReset = false;
                // Removing the handler before adding it keeps exactly one subscription on the
                // shared timer across repeated calls.
                closeTimer.Elapsed -= CloseTimer_Elapsed;
                closeTimer.Elapsed += new System.Timers.ElapsedEventHandler(CloseTimer_Elapsed);
                // The timer starts before ShowDialog because ShowDialog blocks until the window
                // closes.
                closeTimer.Start();
                var box = messageBox;
                if (Application.Current != null)
                {
                    // The box was created on the UI thread by CreateMessageBox, so it must be
                    // shown there as well.
                    Application.Current.Dispatcher.Invoke(() => box.ShowDialog());
                }
                else
                {
                    box.ShowDialog();
                }
            }
        }
        /// <summary>
        /// Raised on a thread-pool thread, so the close is sent to the UI thread. With no
        /// Application the box is not closed here and stays open until a button is pressed.
        /// </summary>
        private static void CloseTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (messageBox != null)
            {
                if (Application.Current != null)
                {
                    // The field is cleared inside the dispatcher call, after Close, so the same
                    // window is not closed twice.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        messageBox.Close();
                        messageBox = null;
                    }));
                }
            }
            // Runs even when no box was found, so the timer is idle until the next auto-close
            // call.
            closeTimer.Stop();
        }
        #endregion

        /// <summary>
        /// Holds the default enum value until a button sets it, so closing the window any other way
        /// returns that default.
        /// </summary>
        private DialogResult _dialogResult;
        /// <summary>
        /// Hides the Window.DialogResult bool? property inside this class. Assigning it records the
        /// button and closes the window, which ends the blocking base ShowDialog.
        /// </summary>
        private DialogResult DialogResult
        {
            get
            {
                return this._dialogResult;
            }
            set
            {
                this._dialogResult = value;
                this.Close();
            }
        }
        /// <summary>
        /// Readonly, so it can only be set in the constructors before Initialize runs; Initialize
        /// reads it to choose visible buttons.
        /// </summary>
        private readonly MessageButtons _buttons;
        private readonly MessageIcons _icons;
        /// <summary>
        /// Leaves the message, buttons and icon at their defaults.
        /// </summary>
        private DorderixMessageBox()
        {
           this.Initialize();
        }

        /// <summary>
        /// Must run after the constructor has set Message, _buttons and _icons, because every step
        /// below reads them.
        /// </summary>
        private void Initialize()
        {
            this.InitializeComponent();
            this.MinButtonVisibility = Visibility.Collapsed;
            // Each button maps to one result; the setter closes the window right after storing it.
            OkBtn.Click += (s, e) => this.DialogResult = DialogResult.Ok;
            YesBtn.Click += (s, e) => this.DialogResult = DialogResult.Yes;
            NoBtn.Click += (s, e) => this.DialogResult = DialogResult.No;
            CancelBtn.Click += (s, e) => this.DialogResult = DialogResult.Cancel;

            // An unlisted value matches the default case and leaves the visibility set in XAML
            // unchanged.
            switch (_buttons)
            {
                case MessageButtons.Normal:
                    this.OkBtn.Visibility = System.Windows.Visibility.Visible; YesBtn.Visibility = NoBtn.Visibility = CancelBtn.Visibility = System.Windows.Visibility.Collapsed;
                    break;
                case MessageButtons.YesOrNoOrCancel:
                    this.OkBtn.Visibility = System.Windows.Visibility.Collapsed; this.YesBtn.Visibility = NoBtn.Visibility = CancelBtn.Visibility = System.Windows.Visibility.Visible;
                    break;
                case MessageButtons.YesOrNo:
                    this.CancelBtn.Visibility = this.OkBtn.Visibility = Visibility.Collapsed;this.YesBtn.Visibility = NoBtn.Visibility = System.Windows.Visibility.Visible;
                    break;
                case MessageButtons.OkOrCancel:
                    this.YesBtn.Visibility = this.NoBtn.Visibility = Visibility.Collapsed;this.CancelBtn.Visibility = this.OkBtn.Visibility = System.Windows.Visibility.Visible;
                    break;
                case MessageButtons.NoButton:
                    // NoButton hides every button, so the window can only be closed by the
                    // title-bar close handler or by the auto-close timer.
                    this.OkBtn.Visibility = this.YesBtn.Visibility = this.NoBtn.Visibility = this.CancelBtn.Visibility = System.Windows.Visibility.Collapsed;
                    break;
                default:
                    break;
            }


            // None still shows an image (default.png); only values outside these cases leave the
            // XAML icon as it is.
            switch (_icons)
            {
                case MessageIcons.None:
                    {
                        Icon.Visibility = System.Windows.Visibility.Visible;
                        Icon.Source = new BitmapImage(new Uri("/VM.Controls;component/Resources/default.png", UriKind.Relative));
                        break;
                    }
                case MessageIcons.Question:
                    {
                        Icon.Visibility = System.Windows.Visibility.Visible;
                        Icon.Source = new BitmapImage(new Uri("/VM.Controls;component/Resources/ask.png", UriKind.Relative));
                        break;
                    }
                case MessageIcons.Warning:
                    {
                        Icon.Source = new BitmapImage(new Uri("/VM.Controls;component/Resources/waring.png", UriKind.Relative));
                        Icon.Visibility = System.Windows.Visibility.Visible;
                        break;
                    }
                case MessageIcons.Error:
                    {
                        Icon.Source = new BitmapImage(new Uri("/VM.Controls;component/Resources/error.png", UriKind.Relative));
                        Icon.Visibility = System.Windows.Visibility.Visible;
                        break;
                    }
                case MessageIcons.Ok:
                    {
                        Icon.Source = new BitmapImage(new Uri("/VM.Controls;component/Resources/ok.png", UriKind.Relative));
                        Icon.Visibility = System.Windows.Visibility.Visible;
                        break;
                    }
                default:
                    break;
            }

            // An empty or null message collapses the text block, and the title is then pushed down
            // 20 units so the box does not look top-heavy.
            Msg.Visibility = string.IsNullOrEmpty(this.Message) ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
            if (string.IsNullOrEmpty(this.Message))
            {
                TitleC.Margin = new Thickness(0, 20, 0, 0);
            }

            // Cast throws if the Buttons panel holds anything other than Button, so the panel must
            // contain only buttons.
            var cs =
                Buttons.Children.Cast<Button>()
                    .Where(p => p.Visibility == System.Windows.Visibility.Visible);
            // ToArray gives a fixed count for the length test and the loop.
            var buttons = cs as Button[] ?? cs.ToArray();
            // Three visible buttons (YesOrNoOrCancel) get a width of 66 each; one or two keep
            // their XAML width.
            if (buttons.Length > 2)
            {
                foreach (var b in buttons)
                {
                    b.Width = 66;
                }
            }
        }

        /// <summary>
        /// Message-only constructor; _buttons and _icons keep their default values.
        /// </summary>
        private DorderixMessageBox(string strMsg)
        {
            this.Message = strMsg;
            this.Initialize();
        }

        private DorderixMessageBox(string strMsg, MessageButtons messageButtons)
        {
            this.Message = strMsg;
            this._buttons = messageButtons;
            this.Initialize();
        }

        /// <summary>
        /// Sets every field Initialize reads before calling it; the other constructors leave unset
        /// fields at their defaults.
        /// </summary>
        private DorderixMessageBox(string strMsg, MessageButtons messageButtons, MessageIcons icon)
        {
            this.Message = strMsg;
            this._buttons = messageButtons;
            this._icons = icon;
            this.Initialize();
        }

        private DorderixMessageBox(string strMsg, MessageIcons icon)
        {
            this.Message = strMsg;
            this._icons = icon;
            this.Initialize();
        }

        #region MyRegion

        /// <summary>
        /// Runs after layout, when Title and the scroll viewer's computed scroll-bar state are
        /// known.
        /// </summary>
        protected override void OnLoaded()
        {
            // The title area is collapsed when no overload set a Title.
            TitleViewer.Visibility = string.IsNullOrEmpty(this.Title) ? Visibility.Collapsed : Visibility.Visible;

            // The check runs only once at load, so a scroll bar that appears later leaves the
            // margin unchanged.
            if (MsgScroll.ComputedVerticalScrollBarVisibility ==Visibility.Visible)
            {
                //维持Scrollbar右侧，是为了拖动宽度时，滚动条不重叠文字
                MsgScroll.Margin = new Thickness(0, 2, 0, 0);
            }
            base.OnLoaded();
        }

        /// <summary>
        /// Detaches the button handlers added in Initialize and the window's own handlers so the
        /// closed window can be collected.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            ReleaseHelper.RemoveEvents(OkBtn);
            ReleaseHelper.RemoveEvents(YesBtn);
            ReleaseHelper.RemoveEvents(NoBtn);
            ReleaseHelper.RemoveEvents(CancelBtn);
            base.OnClosed(e);
            // Balances the increment in ShowDialog so Alive drops to false once every open box has
            // closed.
            --_alivecount;

            ReleaseHelper.RemoveEvents(this);
        }
        #endregion
        /// <summary>
        /// Count of message boxes currently inside ShowDialog.
        /// </summary>
        private static int _alivecount = 0;
        /// <summary>
        /// True while at least one box is open; callers can check it before starting other modal
        /// UI.
        /// </summary>
        public static bool Alive { get { return _alivecount > 0; } }

        /// <summary>
        /// Hides Window.ShowDialog so callers get the button enum instead of bool?. The count rises
        /// before the blocking call and falls in OnClosed.
        /// </summary>
        private new DialogResult ShowDialog()
        {
             if(IsSdkMode())
             {
                  return DialogResult.None;
             }
           _alivecount++;
            // Blocks until the window closes; the bool? it returns is ignored in favour of the
            // field set by the button handlers.
            base.ShowDialog();
            return this.DialogResult;
        }

        /// <summary>
        /// Closes without setting DialogResult, so the caller receives the field's default value.
        /// </summary>
        private void Close_OnClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
