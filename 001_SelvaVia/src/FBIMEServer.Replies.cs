/*
 * Sends reply commands to the client held in CurrentClientSocket. Each reply is a tag,
 * space-separated arguments and a closing ';', so the client can split them the same way the
 * server splits incoming text. Every method returns silently when no client is set, and any send
 * exception is caught and only its message logged. Input type, transfer type and candidate-window
 * replies go out as UTF-8, while screen-keyboard and special-string replies go out as UTF-16
 * (Encoding.Unicode).
 */
using System;
using System.Text;
using System.Net.Sockets;
using System.Windows;

namespace SelvaVia
{
    public partial class FBIMEServer
    {
        public void ChangeClientInputType(int t)
        {
            if (CurrentClientSocket == null)
            {
                return;
            }

            // For t = 2 this builds "IP 2;", the reply handleClientMsg triggers for GET_QUERY.
            string strmsg = string.Format("{0} {1};", api_input, t);
            {
                try
                {
                    CurrentClientSocket.Send(Encoding.UTF8.GetBytes(strmsg));
                    log.Append("send: " + strmsg);
                }
                catch (Exception ex)
                {
                    log.Append(ex.Message);
                }
            }
        }

        public void SendScreenKB(string ts)
        {
            if (CurrentClientSocket == null)
            {
                return;
            }

            {
                string strmsg = string.Format("{0} {1};", api_ScreenKB, ts);
                try
                {

                    CurrentClientSocket.Send(Encoding.Unicode.GetBytes(strmsg));
                    log.Append("send: " + strmsg);
                }
                catch (Exception ex)
                {
                    log.Append(ex.Message);
                }
            }
        }


        public void ChangeClientTransferType(int t)
        {
            if (CurrentClientSocket == null)
            {
                return;
            }

            {
                // Answers GET_TRANS, so t = 1 gives "TF 1;"; unlike the other UTF-8 replies, this
                // one is not logged.
                string strmsg = string.Format("{0} {1};", api_transfer, t);
                try
                {
                    CurrentClientSocket.Send(Encoding.UTF8.GetBytes(strmsg));
                }
                catch (Exception ex)
                {
                    log.Append(ex.Message);
                }
            }
        }

        public void SendSpecialStr(string st)
        {
            if (CurrentClientSocket == null)
            {
                return;
            }

            {

                // The string argument gets a '_' prefix, so st = "ab" gives "SS _ab;".
                string strmsg = string.Format("{0} _{1};", api_SpecialStr, st);
                try
                {
                    CurrentClientSocket.Send(Encoding.Unicode.GetBytes(strmsg));
                }
                catch (Exception ex)
                {
                    log.Append(ex.Message);
                }
            }

        }

        public void SetCandidateWindow(int nitem, int nFontSize, string fontfml)
        {
            if (CurrentClientSocket == null)
            {
                return;
            }
            {
                // nitem = 5, nFontSize = 16 and fontfml = "Sans" give "CW 5 16 _Sans;", where the
                // font name carries the same '_' prefix as SendSpecialStr.
                string strmsg = string.Format("{0} {1} {2} _{3};", api_CandidateWindow, nitem, nFontSize, fontfml);
                try
                {
                    CurrentClientSocket.Send(Encoding.UTF8.GetBytes(strmsg));
                    log.Append("send: " + strmsg);
                }
                catch (Exception ex)
                {
                    log.Append(ex.Message);
                }
            }
        }
    }

    /// <summary>
    /// Pairs received text with the socket it came from, so handleClientMsg can reply to or close
    /// the right client.
    /// </summary>
    public class SocketMsg
    {
        public Socket socket { get; set; } = null;
        public string msg { get; set; } = null;
    }
}
