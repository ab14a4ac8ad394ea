/*
 * Attaches a hover tooltip message to any WinForms control as a designer extender property.
 * Messages live in a Hashtable keyed by control. Setting a non-empty message stores it and hooks
 * the control's mouse events, while an empty one removes the entry. On hover, if no popup is
 * showing, an OBMsgForm is created just below the control, set to auto-close and shown owned by
 * the control's form. Its FormClosed handler clears the reference so the next hover can open a new
 * one, which keeps at most one popup at a time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;

namespace MELTAZA.ELNOREN.Tools
{
    [ProvideProperty("OBMsgTip", typeof(Control))]
    public partial class OBMsgTip : Component, System.ComponentModel.IExtenderProvider
    {

        /// <summary>
        /// Design
        /// </summary>
        public OBMsgTip()
        {
        }


        /// <summary>
        /// Desgin mode
        /// </summary>
        /// <param name="container"></param>
        public OBMsgTip(IContainer container)
        {
            // Registering with the container lets designer-generated code dispose this component
            // together with its form.
            container.Add(this);
        }

        /// <summary>
        /// extenderprovider member
        /// </summary>
        /// <param name="extendee"></param>
        /// <returns></returns>
        public bool CanExtend(object extendee)
        {
            // Panel and Form both derive from Control, so any Control returns true here, and any
            // non-Control object ends up returning false.
            if (extendee is Control)
            {
                return true;
            }
            else
            {
                if (extendee is Panel)
                {
                    return true;
                }
                else
                {
                    if (extendee is Form)
                    {
                        return true;
                    }
                    else
                        return false;
                }
            }
        }

        /// <summary>
        /// extenderprovider member
        /// </summary>
        /// <param name="control"></param>
        /// <returns></returns>
        [ExtenderProvidedProperty()]
        public string GetOBMsgTip(Control control)
        {
            // Returns the empty string, never null, when no table exists yet, the control has no
            // entry, or the stored value is not a string.
            string msg = string.Empty;
            if (myControls != null)
            {
                if (myControls.Contains(control))
                {
                    object obj = myControls[control];
                    if (obj is string)
                    {
                        msg = (string)obj;
                    }
                }
            }
            return msg;
        }

        /// <summary>
        /// extenderprovider member
        /// </summary>
        /// <param name="control"></param>
        /// <param name="msg"></param>
        [ExtenderProvidedProperty()]
        public void SetOBMsgTip(Control control, string msg)
        {
            // A null control is ignored entirely.
            if (control != null)
            {
                // A non-empty message adds or replaces the control's entry. A null or empty
                // message removes it, so later hovers fail the Contains check and show nothing.
                if (!string.IsNullOrEmpty(msg))
                {
                    if (myControls == null)
                    {
                        // The table is created lazily on the first non-empty message, so it may
                        // still be null in the getter and the removal branch.
                        myControls = new Hashtable();
                    }
                    if (myControls.Contains(control))
                    {
                        myControls[control] = msg;
                    }
                    else
                    {
                        myControls.Add(control, msg);
                    }
                    // Hover triggers the popup, and movement updates the stored pointer position.
                    control.MouseHover += new EventHandler(rb_MouseHover);
                    control.MouseMove += new MouseEventHandler(rb_MouseMove);
                }
                else
                {
                    if (myControls != null)
                    {
                        if (myControls.Contains(control))
                        {
                            myControls.Remove(control);
                        }
                    }
                }
            }
        }

        private void rb_MouseMove(object sender, MouseEventArgs e)
        {
            // The position is in the control's client coordinates, because it comes straight from
            // the event arguments.
            mouseLocation = e.Location;
        }

        private void rb_MouseHover(object sender, EventArgs e)
        {
            // A hover while a popup is still open does nothing; a popup that is disposed but not
            // yet cleared counts as closed.
            if (msgForm == null || msgForm.IsDisposed)
            {
                // The sender is the control that SetOBMsgTip subscribed to.
                Control ctrl = (Control)sender;
                if (myControls.Contains(ctrl))
                {
                    string msg = GetOBMsgTip(ctrl);
                    if (msg.Length > 0)
                    {
                        msgForm = new OBMsgForm();
                        msgForm.FormClosed += new FormClosedEventHandler(msgForm_FormClosed);
                        msgForm.AutoCloseTime = 5000;   //五秒钟自动关闭
                        msgForm.AutoClose = true;
                        msgForm.TitleBarVisible = ShowTitleBar;
                        msgForm.Message = msg;
                        msgForm.Location = DrawingLocation(ctrl);
                        Form father = FindParentForm(ctrl);
                        msgForm.Show(father);
                    }
                }
            }
        }

        private void msgForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Clearing the reference reopens the null check in rb_MouseHover for the next hover.
            msgForm = null; //释放该对象
        }

        #region 计算 提示框的辅助 方法

        /// <summary>
        /// Example: a control at screen (100, 200) with height 30 gives (105, 225), i.e. 5 px right
        /// of its left edge and 5 px above its bottom edge.
        /// </summary>
        private Point DrawingLocation(Control ctrl)
        {
            Point point = ctrl.PointToScreen(new Point(0, 0));   //获取 该 控件的 屏元 坐标
            point.Y += ctrl.Height - 5;
            point.X += 5;
            return point;
        }

        //寻找  父 Form
        private Form FindParentForm(Control ctrl)
        {
            // Recursion climbs the Parent chain and returns the first Form found, including the
            // control itself. It returns null if the chain ends without a Form, such as for a
            // control not yet placed on a form.
            if (ctrl is Form)
            {
                return (Form)ctrl;
            }
            else
            {
                if (ctrl.Parent != null)
                {
                    return FindParentForm(ctrl.Parent);
                }
            }
            return null;
        }

        #endregion  计算 提示框的辅助 方法

        #region 提示框 标题栏

        /// <summary>
        /// This value is read only when a popup is created, so a change affects the next popup and
        /// not one already open.
        /// </summary>
        public bool ShowTitleBar
        {
            get { return showTitleBar; }
            set { showTitleBar = value; }
        }

        #endregion 提示框 标题栏
    }


    partial class OBMsgTip
    {
        private System.Drawing.Point mouseLocation;
        /// <summary>
        /// Non-null while a popup exists; reset in msgForm_FormClosed.
        /// </summary>
        private OBMsgForm msgForm = null;                               //提示窗口
        /// <summary>
        /// Keys are controls and values are their message strings.
        /// </summary>
        private Hashtable myControls = null;                            //所有扩展 窗口 的信息 提示
        private bool showTitleBar = false;                              //提示框上 是否有 标题栏

    }

}
