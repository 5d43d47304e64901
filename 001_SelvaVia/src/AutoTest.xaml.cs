/*
 * Automates a keystroke test of the input method and checks what it produces. fbText holds one
 * case per line: the keys to type, the expected romanized text and the expected script text. The
 * start button runs startTest. It splits fbText into lines with getList, types each case into
 * tempTextBox through sendInput, then reads the box back into an FBTest and lists it in AllList.
 * The stop button sets isStop, which the loop checks before each line. The two switch handlers set
 * a filter on the default view of AllList, showing either only failed cases or all of them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using WinForms = System.Windows.Forms;

namespace SelvaVia
{
    /// <summary>
    /// AutoTest.xaml 的交互逻辑
    /// </summary>
    public partial class AutoTest : Window
    {

        /// <summary>
        /// Lines of fbText kept by getList, each still tab-separated; the list is cleared and
        /// rebuilt at the start of every run.
        /// </summary>
        public List<string> fblist = new List<string>();
        /// <summary>
        /// A line whose key field contains any of these characters is skipped by startTest: it is
        /// not typed and not listed.
        /// </summary>
        string passChar = "!@#$%";
        /// <summary>
        /// Set by the stop button and read only at the top of each loop pass in startTest, so a run
        /// stops after the case being typed has finished.
        /// </summary>
        bool isStop = false;
        public AutoTest()
        {
            InitializeComponent();
            init();
        }
        /// <summary>
        /// 初始化，用于测试的初始数据
        /// </summary>
        private void init()
        {
            AllList = new ObservableCollection<FBTest>();
            // Sample cases, one per line, with tab-separated fields: keys to type, expected
            // romanized output, expected script output.
            fbText = "abaddha\tabaddha\tअबद्ध"+"\r\n"+
                "abaddhaka\tabaddhaka\tअबद्धक"+ "\r\n" +
                "abaddhamukha\tabaddhamukha\tअबद्धमुख"+ "\r\n" +
                "abaddham-ula\tabaddhamūla\tअबद्धमूल"+ "\r\n" +
                "-abaddh-a~njali\tābaddhāñjali\tआबद्धाञ्जलि"+ "\r\n" +
                "abaddhavat\tabaddhavat\tअबद्धवत्"+ "\r\n" +
                "ab-adha\tabādha\tअबाध"+ "\r\n" +
                "abadha\tabadha\tअबध"+ "\r\n" +
                "abadh-a\tabadhā\tअबधा"+ "\r\n" +
                "ab-adhaka\tabādhaka\tअबाधक";

            // Makes this window the source for its own bindings, so fbText and AllList can be
            // bound by name.
            DataContext = this;
            Name = "AutoTest";

            // Controls bound to AllList display this default view, so setting its Filter changes
            // what they show without changing AllList.
            cvFB = CollectionViewSource.GetDefaultView(AllList);
        }

        public string fbText { get; set; }

        /// <summary>
        /// 重新整理用于输入的数据结构
        /// </summary>
        private void getList()
        {
            fblist.Clear();

            // Splitting on '\r' and '\n' separately leaves an empty string between each CR and LF;
            // the check below drops those.
            foreach (string item in fbText.Split(new char[] { '\r', '\n' }))
            {
                // A line must have at least five characters to be kept; startTest still reads
                // three non-blank fields from each kept line.
                if (string.IsNullOrWhiteSpace(item) || item.Length<5)//必须包含输入、罗马化和梵文
                    continue;

                fblist.Add(item);
            }
        }

        public ObservableCollection<FBTest> AllList { get; set; }

        private async Task sendInput(string input)
        {
            // Cleared so that the text read back afterwards holds only this case's output.
            tempTextBox.Text = "";

            App.FBSV.ChangeClientInputType(0);


            await Task.Delay(20);
            for (int i=0;i<input.Length;i++)
            {
                char temp1 = input[i];
                string temp2 = temp1.ToString() ?? "";
                // Letters go through SendKeys and every other character goes through the Keyboard
                // helper. SendKeys gives characters such as '~', '+', '^', '%' and braces a
                // special meaning ('~' sends Enter), and the sample keys contain '~'.
                if (char.IsLetter(temp1))
                {
                    WinForms.SendKeys.SendWait(temp2);
                }
                else
                {
                    Keyboard.Type(temp2);
                }
                
                await Task.Delay(20);
            }
            // After the first pass the method sends Enter, then the Ctrl+Shift+D chord (all three
            // keys held, then released), then three spaces. It then types the same keys again and
            // sends a final Enter.
            WinForms.SendKeys.SendWait("{ENTER}");
            Keyboard.Press(Key.LeftCtrl);
            Keyboard.Press(Key.LeftShift);
            Keyboard.Press(Key.D);
            Keyboard.Release(Key.LeftCtrl);
            Keyboard.Release(Key.LeftShift);
            Keyboard.Release(Key.D);
            WinForms.SendKeys.SendWait("   ");

            for (int i=0;i<input.Length;i++)
            {
                char temp1 = input[i];
                string temp2 = temp1.ToString() ?? "";
                if (char.IsLetter(temp1))
                {
                    WinForms.SendKeys.SendWait(temp2);
                }
                else
                {
                    Keyboard.Type(temp2);
                }
                await Task.Delay(20);
            }
            WinForms.SendKeys.SendWait("{ENTER}");
        }

        /// <summary>
        /// 开始自动测试
        /// </summary>
        private async void startTest()
        {
            tempTextBox.Focus();
            // Focus and IME state are set first because the simulated keys go to whichever control
            // has focus.
            InputMethod.SetPreferredImeState(tempTextBox, InputMethodState.On);
            getList();
            AllList.Clear();
            foreach (string line in fblist)
            {
                if (isStop == true)
                {
                    return;
                }
                // Blank fields are removed, so 'ab-adha\tabādha\tअबाध' yields Input 'ab-adha',
                // Iast 'abādha' and Fw 'अबाध'.
                List<string> list = line.Split(new char[] { '\t', ' ' }).ToList();
                list.RemoveAll(item => string.IsNullOrWhiteSpace(item));

                if (!(list[0].Any((ch) => passChar.Contains(ch))))
                {
                    // Index is taken before the insert. The third case tested gets Index 3, and
                    // because each case is inserted at position 0 the newest one is shown first.
                    FBTest ft = new FBTest()
                    {
                        Input = list[0],
                        Iast = list[1],
                        Fw = list[2],
                        Index = AllList.Count + 1
                    };
                    // While awaiting, the UI thread is free between keystrokes, which lets the
                    // window handle the typed text and the stop button.
                    await sendInput(ft.Input);
                    try
                    {
                        // The romanized text is expected first and the script text second: 'abādha
                        // अबाध' gives IME_Iast 'abādha' and IME_Fw 'अबाध'. With a single token,
                        // tempList[1] throws before either setter runs, so both flags stay false.
                        List<string> tempList = tempTextBox.Text.Trim().Split(new char[] { '\t', ' ' }).ToList();
                        tempList.RemoveAll(item => string.IsNullOrWhiteSpace(item));
                        ft.IME_Fw = tempList[1].Trim();
                        ft.IME_Iast = tempList[0].Trim();
                        AllList.Insert(0,ft);
                    }
                    catch (Exception ex)
                    {
                        // Lines that fail here are added as they are, unchecked, so the error
                        // count includes them.
                        App.SC_Log.Append(ex.Message);
                        AllList.Insert(0, ft);
                    }
                }
            }
            // Reached only when the loop was not stopped; counts every listed case whose IsRight
            // is false.
            MessageBox.Show($"共有{AllList.Count(x => x.IsRight == false)}处错误需要修复");
        }

        /// <summary>
        /// 切换输入法
        /// </summary>
        private void changeCurrentIME()
        {
            // Win+Space is the Windows shortcut that switches to the next input method.
            Keyboard.Press(Key.LWin);
            Keyboard.Press(Key.Space);
            Keyboard.Release(Key.LWin);
            Keyboard.Release(Key.Space);
        }



        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Reset so that an earlier stop does not end the new run at once; startTest is not
            // awaited and runs on through its awaits.
            isStop = false;
            startTest();
        }

        /// <summary>
        /// 抽取输出错误的项目
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public bool IncorrectFilter(object o)
        {
            return !(o as FBTest).IsRight;
        }
        /// <summary>
        /// 抽取全部项目
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public bool AllFilter(object o)
        {
            return true;
        }

        public bool IsFBTestSwitchChecked { get; set; }
        private void FBTestSwitch_Check(object sender, RoutedEventArgs e)
        {
            // cvFB is set only by init, which runs after InitializeComponent, so a call that comes
            // earlier changes nothing.
            if (cvFB != null)
                cvFB.Filter = new Predicate<object>(IncorrectFilter);
        }
        private void FBTestSwitch_UnCheck(object sender, RoutedEventArgs e)
        {
            if (cvFB != null)
                cvFB.Filter = new Predicate<object>(AllFilter);
        }
        private ICollectionView cvFB;

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            changeCurrentIME();
        }

        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            // Takes effect when startTest reaches its next case.
            isStop = true;
        }
    }
}
