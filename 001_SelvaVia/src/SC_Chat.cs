/*
 * Holds two bindable texts, a log and the keys pressed, and raises a change notification whenever
 * either is set. Clear empties both, and ChatLogWindow binds straight to the shared App.SC_Log
 * instance.
 */
using System.Runtime.CompilerServices;
namespace SelvaVia
{
    /// <summary>
    /// 聊天窗口
    /// </summary>
    public class SC_Chat:ViewModel
    {
        string c = "";
        string ki = "";
        /// <summary>
        /// 聊天记录
        /// </summary>
        public string ChatLog
        {
            get { return c; }
            set 
            { 
                c = value;
                Notify("ChatLog");
            }
        }

        public void Append(string s)
        {
        }

        public void Clear()
        {
            ChatLog = "";
            KeyInfo = "";
        }

        /// <summary>
        /// 按下的按键（便于测试）
        /// </summary>
        public string KeyInfo 
        {
            get { return ki; }
            set 
            {
                ki = value;
                Notify("KeyInfo");
            }
        }
    }
}
