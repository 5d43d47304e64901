/*
 * Runs a loopback TCP server that a client drives with short text commands. Construction binds the
 * listening socket and starts a listener task, and each accepted socket gets its own receive task
 * that decodes UTF-8 chunks and passes them to handleClientMsg. That method splits a chunk on ';',
 * and each command either changes the shared App windows and settings or sends a reply through
 * methods such as ChangeClientInputType. Accept, receive and handle all write CurrentClientSocket,
 * so replies go to whichever socket was set last, and nClientCount rises on each accept and falls
 * when a receive task ends.
 */
using System;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Windows;

namespace SelvaVia
{
    public partial class FBIMEServer
    {
        /// <summary>
        /// Listening socket created by init; only the listener task calls Accept on it.
        /// </summary>
        Socket serverSocket;
        Task ConnectTask;
        /// <summary>
        /// Raised for each accepted client and lowered when a receive task sees a close or a
        /// receive error.
        /// </summary>
        int nClientCount = 0;


        /// <summary>
        /// Reply tags, each sent as the first word of a message back to the client.
        /// </summary>
        const string api_input = "IP";
        const string api_transfer = "TF";

        const string api_CandidateWindow = "CW";
        const string api_SpecialStr = "SS";

        const string api_CandidateList = "CL";
        const string api_ScreenKB = "SS";


        /// <summary>
        /// Overwritten on every accept and on every message, so replies always target the client
        /// heard from last.
        /// </summary>
        public Socket CurrentClientSocket { get; set; }//此Socket非服务端的Socket，而是客户端的Socket。

        public AppSettings settings { get { return App.settings; } }

        /// <summary>
        /// Fixed port that init binds to.
        /// </summary>
        int myPort = 1337;
        SC_Chat log = App.SC_Log;

        /// <summary>
        /// Set by SHOW and cleared by resetIsShow about 200 ms later.
        /// </summary>
        private bool isshow=false;//是否显示输入窗口
        public FBIMEServer()
        {
            init();
        }

        private void init()
        {
            // Binding happens in the constructor, so if the port is already taken Bind throws a
            // SocketException and the object is never created.
            IPAddress ip = IPAddress.Parse(GetLocalIp());
            Socket sc = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            sc.Bind(new IPEndPoint(ip, myPort));
            // Up to 100 pending connections can queue before Accept takes them.
            sc.Listen(100);
            serverSocket = sc;
            // Accept blocks, so the loop runs on a thread-pool task and the constructor returns
            // right away.
            ConnectTask = new Task(ListenClientConnect);
            ConnectTask.Start();
        }

        private void ListenClientConnect()
        {
            while (true)
            {
                try
                {
                    // Blocks until a client connects; any exception is swallowed and the loop
                    // simply tries again.
                    Socket ct = serverSocket.Accept();

                    CurrentClientSocket = ct;

                    // The socket is passed as the task state and cast back in
                    // receive_and_handle_msg.
                    Task ClientTask = new Task(receive_and_handle_msg, ct);
                    ClientTask.Start();
                    nClientCount++;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Runs once per accepted client on its own task, reading until the peer closes or a
        /// receive fails.
        /// </summary>
        private void receive_and_handle_msg(object _client)
        {
            var client = _client as Socket;
            CurrentClientSocket = client;
            // Only reached if the task state was not a Socket.
            if (client == null)
            {
                GC.Collect();
                return;
            }

            // Each client reads into its own buffer. A single Receive reads at most 10000 bytes,
            // which may hold several ';'-separated commands.
            byte[] msg = new byte[10000];
            while (true)
            {
                // Clearing the first byte lets the check below skip any chunk whose first received
                // byte is 0.
                msg[0] = 0;
                string message;
                int nRecv;

                try
                {
                    nRecv = client.Receive(msg);
                }
                catch
                {
                    // A receive error is handled like an orderly close (Receive returning 0): the
                    // socket is closed, the count drops and this task ends.
                    nRecv = 0;
                }

                if (nRecv == 0)
                {
                    client.Close();
                    client = null;
                    GC.Collect();
                    nClientCount--;
                    return;
                }

                // Only the nRecv bytes just read are decoded, so leftover bytes from an earlier,
                // longer read are ignored.
                message = System.Text.Encoding.UTF8.GetString(msg, 0, nRecv);
                log.Append(string.Format("recv: {0}", message));

                // For example, the chunk "QUERY 1;" is handled, while a chunk of only spaces or
                // newlines is logged but not handled.
                if (msg[0] != 0 && !string.IsNullOrWhiteSpace(message))
                {
                    handleClientMsg(new SocketMsg() { msg = message, socket = client });
                }
            }


        }



        /// <summary>
        /// Being async void, the caller does not wait: SHOW returns at once and the reset happens
        /// on its own after the delay.
        /// </summary>
        private async void resetIsShow()
        {
            await Task.Delay(200);
            isshow = false;
        }

        private void handleClientMsg(Object _smsg)
        {
            // Casts the argument back; a non-SocketMsg or a missing socket or text returns with no
            // effect.
            var sm = _smsg as SocketMsg;
            if (sm == null || sm.socket == null || sm.msg == null)
            {
                return;
            }

            string message = sm.msg.Trim();

            var client = sm.socket;
            CurrentClientSocket = client;

            // "QUERY 2;GET_TRANS;" gives "QUERY 2", "GET_TRANS" and an empty last piece, which is
            // skipped below because it has no words.
            var messages = message.Split(';');
            foreach (var macro_cmd in messages)
            {
                // A piece starting with INPUT goes whole, without being split into words, to
                // App.cwd.StartInput after the main window is shown; a piece with a leading space,
                // such as " INPUT x" after "; ", fails this check and reaches the switch instead.
                if (macro_cmd.StartsWith("INPUT"))
                {
                    if (!App.settings.IsShowMainWindow)
                    {
                        App.settings.IsShowMainWindow = true;
                    }
                    App.cwd.StartInput(macro_cmd);
                }
                else
                {

                    //
                    //  The layout of the macro command:
                    //  Command <Options>
                    //
                    //  Available commands:
                    //  QUERY <int queryType>
                    //  TRANS <int transferType>
                    //  INPUT <command>
                    //  CLEAR_CANDIDATE
                    //  SELECT <int index>
                    //  RESIZE <width> <height>
                    //
                    //  GET_TRANS
                    //  GET_QUERY
                    //  ChangeSelection <int index>
                    //  ShowHanYuPinYin
                    //
                    var words = macro_cmd.Split(' ').ToList();
                    // Removes the empty entries left by repeated spaces, so "SELECT  51" still has
                    // words[1] = "51".
                    words.RemoveAll(x => string.IsNullOrWhiteSpace(x));
                    if (words.Count == 0)
                    {
                        continue;
                    }

                    // Any other non-empty command shows the main window first, even HIDE, which
                    // then sets it back to false.
                    if (!App.settings.IsShowMainWindow)
                    {
                        if (macro_cmd.Contains("ShowHanYuPinYin"))//右Shift显示汉语拼音会启用两个命令：ShowHanYuPinYin和GeneralCommand ShowSettings，此时不激活应用程序
                        {

                        }
                        else
                        {
                            App.settings.IsShowMainWindow = true;

                        }
                    }

                    // Commands are matched case-sensitively, and an unknown command has only the
                    // show side effect above.
                    string command = words[0];
                    #region command processor
                    switch (command)
                    {
                        case "QUERY":
                            {
                                // "QUERY 2" stores 2 as settings.InputType, which GET_QUERY later
                                // echoes back as "IP 2;".
                                int value = Convert.ToInt32(words[1]);
                                changeQueryType(value);
                                break;
                            }//end QUERY

                        case "TRANS":
                            {
                                int value = Convert.ToInt32(words[1]);
                                changeTransferType(value);
                                break;
                            }

                        //Command
                        case "INPUT":
                        case "GeneralCommand":
                            {
                                if (words[1] == "ShowSettings")
                                {
                                    // The handler runs on a receive task's thread, so the window
                                    // work is marshalled to the WPF UI thread; a new
                                    // SettingsWindow is created only when App.ShowWindow returns
                                    // false.
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        if (!App.ShowWindow("SettingsWindow"))
                                        {
                                            new SettingsWindow().Show();
                                        }
                                    });

                                }

                                break;
                            }
                        case "GET_TRANS":
                            {
                                ChangeClientTransferType(settings.TransType);
                                break;
                            }

                        case "ChangeSelection":
                            {
                                int value = Convert.ToInt32(words[1]);
                                App.cwd.ChangeRange(value);
                                break;
                            }

                        case "GET_QUERY":
                            {
                                ChangeClientInputType(settings.InputType);
                                break;
                            }

                        // Hides the window, ends input in App.cwd and then persists the settings
                        // with Save.
                        case "HIDE":
                            {
                                App.settings.IsShowMainWindow = false;

                                App.cwd.EndInput();


                                App.settings.Save();
                                break;
                            }

                        case "STOP":
                            {
                                // Closing the sender's socket makes its next Receive fail, which
                                // ends its task.
                                client.Close();
                                break;
                            }

                        case "SHOW":
                            {
                                App.settings.IsShowMainWindow = true;
                                isshow = true;
                                resetIsShow();
                                break;
                            }

                        case "ShowHanYuPinYin":
                            {
                                App.cwd.ShowHanYuPinYin();
                                break;
                            }

                        case "CLEAR_CANDIDATE":
                            {
                                App.cwd.EndInput();

                                break;
                            }

                        case "SELECT":
                            {
                                int index = 0;
                                // The argument is a character code minus 48, so "51" gives index
                                // 3, and "83" gives 35, which is remapped to 11.
                                index = Convert.ToInt32(words[1]) - 48;

                                if (index == 35)
                                {
                                    index = 11;
                                }

                                App.cwd.SelectCandidateItemByIndex(index);
                                break;
                            }

                        case "RESIZE":
                            {
                                if (words.Count != 3)
                                {
                                    // Here continue applies to the foreach, so a RESIZE without
                                    // exactly two arguments skips straight to the next piece.
                                    continue;
                                }

                                double Width = Convert.ToDouble(words[1]);
                                double Height = Convert.ToDouble(words[2]);
                                App.cw.ShowWin(Width, Height);
                                break;
                            }

                        case "MSG":
                            {
                                // The second word names the event, and events not listed below do
                                // nothing.
                                command = words[1];
                                switch (command)
                                {
                                    case "OnSetThreadFocus":
                                        {
                                            // When IsIsMoreThanWindows7 is true, these focus
                                            // events are skipped with continue, leaving showing
                                            // and hiding to ActivateEx and Deactivate.
                                            if (GeneralHelper.IsIsMoreThanWindows7)
                                            {
                                                continue;
                                            }

                                            ShowGUI();
                                            break;
                                        }
                                    case "OnKillThreadFocus":
                                        {
                                            if (GeneralHelper.IsIsMoreThanWindows7)
                                            {
                                                continue;
                                            }

                                            HideGUI();
                                            break;
                                        }
                                    case "ActivateEx":
                                        {
                                            ShowGUI();
                                            break;
                                        }
                                    case "Deactivate":
                                        {
                                            HideGUI();
                                            // Deactivate also drops the sender's connection,
                                            // ending that client's receive task.
                                            client.Close();
                                            break;
                                        }
                                }

                                break;
                            }
                    } //--! command processor(macro language)
                    #endregion
                }
            } //--! each code snippet
        }

        /// <summary>
        /// Hiding also ends any input in progress, while ShowGUI only flips the setting.
        /// </summary>
        private void HideGUI()
        {
            App.settings.IsShowMainWindow = false;
            App.cwd.EndInput();
        }

        private void ShowGUI()
        {
            App.settings.IsShowMainWindow = true;
        }

        /// <summary>
        /// These only store the values; the client learns them when it sends GET_TRANS or
        /// GET_QUERY.
        /// </summary>
        private void changeTransferType(int t)
        {
            settings.TransType = t;
        }

        private void changeQueryType(int t)
        {
            settings.InputType = t;
        }

        static string GetLocalIp()
        {
            // Fixed loopback address, so only local processes can connect.
            return "127.0.0.1";
        }
    }
}
