/*
 * Shows a right-click menu with three items over a given control, each of which searches for the
 * chosen text on a web search or dictionary site. PopupMenuOk stores the text in a field and shows
 * the menu. The click handlers later read that field, percent-encode it with CommonFunc.UrlEncode,
 * append it to a fixed query URL and open the result with CommonFunc.OpenIExplorer.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace NewConceptEnglish.Common
{
    class PopupMenu
    {
        string strSelectText;
        /// <summary>
        /// The control that the menu is shown over; ptMenu is read in its client coordinates.
        /// </summary>
        Control ctrlObj;

        public PopupMenu(Control obj)
		{
            ctrlObj = obj;
		}

        public void PopupMenuOk(Point ptMenu, string text)
        {
            // Kept in a field because the click handlers run after this method returns; each new
            // call replaces the text for the next menu.
            strSelectText = text;
            ContextMenu contextMenu1 = new ContextMenu();
            MenuItem menuItem = new MenuItem();
            menuItem.Text = "百度一下";
            menuItem.Click += new System.EventHandler(this.MenuClickBaidu);
            contextMenu1.MenuItems.Add(menuItem);
            menuItem = null;
            menuItem = new MenuItem();

            menuItem.Text = "百度词典";
            menuItem.Click += new System.EventHandler(this.MenuClickBaiduDict);
            contextMenu1.MenuItems.Add(menuItem);
            menuItem = null;
            
            menuItem = new MenuItem();
            menuItem.Text = "有道词典";
            menuItem.Click += new System.EventHandler(this.MenuClickYoudaoDict);
            contextMenu1.MenuItems.Add(menuItem);

            //显示右键菜单
            contextMenu1.Show(ctrlObj, ptMenu);//控件注意Control类
        }

        private void MenuClickBaidu(Object sender, EventArgs e)
        {
            string webUrl = "http://www.baidu.com/s?wd=";
            // The whole text is percent-encoded, so spaces and non-ASCII characters reach the
            // query intact.
            webUrl += CommonFunc.UrlEncode(strSelectText);
            CommonFunc.OpenIExplorer(webUrl);
        }

        private void MenuClickBaiduDict(Object sender, EventArgs e)
        {
            string webUrl = "http://dict.baidu.com/s?wd=";
            webUrl += CommonFunc.UrlEncode(strSelectText);
            CommonFunc.OpenIExplorer(webUrl);
        }

        private void MenuClickYoudaoDict(Object sender, EventArgs e)
        {
            string webUrl = "http://dict.youdao.com/search?q=";
            webUrl += CommonFunc.UrlEncode(strSelectText);
            CommonFunc.OpenIExplorer(webUrl);
        }
    }
}
