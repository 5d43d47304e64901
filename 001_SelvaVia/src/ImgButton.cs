/*
 * A Button that holds a normal and a mouse-over image path and can announce both through
 * INotifyPropertyChanged. Bindings then pick up new images when RefreshSrc is called after the
 * paths change.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace SelvaVia
{
    public class ImgButton: Button,INotifyPropertyChanged
    {
        /// <summary>
        /// 图片路径
        /// </summary>
        public string ImgPath
        {
            get;
            set;
        }

        /// <summary>
        /// 鼠标悬停时的图片路径
        /// </summary>
        public string ImgPath_MouseOver 
        {
            get;
            set;
        }

        /// <summary>
        /// 刷新对象的图片链接
        /// 用于图片资源动态发生变化
        /// </summary>
        public void RefreshSrc()
        {
            // Setting either path raises no event, so this call is how bound elements learn of a
            // new value.
            Notify("ImgPath");
            Notify("ImgPath_MouseOver");
        }

        #region INotify
        public event PropertyChangedEventHandler PropertyChanged;
        protected void Notify(string PropName)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(PropName));
            }
        }
        #endregion

    }
}
