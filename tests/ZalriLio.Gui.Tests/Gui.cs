/*
 * Runs the GUI program's main window on a thread of its own under the display, behind the licence
 * check (as the trial dialog leaves it), and lets a test wait for what the window shows.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Grid;
using Microsoft.Win32;
using ZalriLio.ExceptionHunter.Logic;
using ZalriLio.ExceptionHunter.UI;

// Each test has a UI thread of its own; one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ZalriLio.Gui.Tests
{
    internal sealed class Gui : IDisposable
    {
        public readonly MainForm Form;

        private Gui(bool keepRecent)
        {
            if (!keepRecent)
            {
                using (RegistryKey recent = Registry.CurrentUser.CreateSubKey("Software\\ZalriLio\\Exception Hunter\\User Assemblies"))
                {
                    foreach (string name in recent.GetValueNames())
                    {
                        recent.DeleteValue(name);
                    }
                }
            }
            Form = new MainForm();
            Form.CheckedLicence = true;
            Form.Show();
        }

        /// <summary>Runs the test on a UI thread of its own with a new main window.</summary>
        public static void Run(Action<Gui> test)
        {
            Run(false, test);
        }

        public static void Run(bool keepRecent, Action<Gui> test)
        {
            Exception failure = null;
            Thread thread = new Thread(delegate()
            {
                try
                {
                    using (Gui gui = new Gui(keepRecent))
                    {
                        test(gui);
                    }
                }
                catch (Exception ex)
                {
                    failure = ex;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (failure != null)
            {
                throw new Exception(failure.Message, failure);
            }
        }

        public void WaitUntil(Func<bool> condition, string what)
        {
            DateTime end = DateTime.Now.AddMinutes(3);
            while (!condition())
            {
                if (DateTime.Now > end)
                {
                    throw new TimeoutException("Timed out waiting until " + what + "; the window shows: " + Form.Text);
                }
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        public static object Field(object target, string name)
        {
            return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }

        public static object Call(object target, string name, params object[] args)
        {
            try
            {
                return target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);
            }
            catch (TargetInvocationException ex)
            {
                throw ex.InnerException;
            }
        }

        public ExplorerControl Explorer
        {
            get { return (ExplorerControl)Field(Form, "m_Explorer"); }
        }

        /// <summary>What the explorer shows under its breadcrumbs.</summary>
        public Control Shown
        {
            get { return ((TransitionPanel)Field(Explorer, "m_TransitionPanel")).Control; }
        }

        public static string SamplesPath
        {
            get { return typeof(ZalriLio.Samples.Search.QuokkaLedger).Assembly.Location; }
        }

        /// <summary>Adds the samples assembly as File > Add Assembly does, and waits for it in the list.</summary>
        public void AddSamples()
        {
            Call(Form, "AddSessionAssembliesAndReferences", new string[] { SamplesPath }, false);
            WaitForRow("m_AssembliesList", "ZalriLio.Samples");
        }

        /// <summary>Waits until the explorer shows the named list with a row of the given name.</summary>
        public ItemList WaitForRow(string list, string row)
        {
            WaitUntil(delegate { return Shown is ItemList && Shown.Name == list && RowOf((ItemList)Shown, row) >= 0; }, list + " shows " + row);
            return (ItemList)Shown;
        }

        private static int RowOf(ItemList list, string name)
        {
            GridView view = list.GridView;
            for (int i = 0; i < view.RowCount; i++)
            {
                object row = view.GetRow(i);
                string rowName = row is IPortableExecutable ? ((IPortableExecutable)row).Name
                    : row is INamespace ? ((INamespace)row).Name
                    : row is IType ? ((IType)row).Name
                    : row is IMethod ? ((IMethod)row).Name : null;
                if (rowName == name)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>Picks a row of the list shown as the user does (the row, then Enter).</summary>
        public void Pick(string list, string row)
        {
            ItemList shown = WaitForRow(list, row);
            shown.GridView.FocusedRowHandle = RowOf(shown, row);
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(shown.GridControl, new object[] { new KeyEventArgs(Keys.Enter) });
        }

        /// <summary>The exceptions the method view's hierarchy shows, by qualified name.</summary>
        public List<string> HierarchyNames()
        {
            object view = Field(Field(Explorer.GetMethodView(), "m_ClassHierarchyView"), "m_Tree");
            List<string> names = new List<string>();
            Collect(((DevExpress.XtraTreeList.TreeList)view).Nodes, names);
            return names;
        }

        private static void Collect(TreeNodeCollection nodes, List<string> names)
        {
            foreach (DevExpress.XtraTreeList.Nodes.TreeListNode node in nodes)
            {
                IUnhandledExceptionInfo info = node.GetValue(0) as IUnhandledExceptionInfo;
                if (info != null)
                {
                    names.Add(info.QualifiedName);
                }
                Collect(node.Nodes, names);
            }
        }

        /// <summary>Acts on the next window of type T once it shows (for modal dialogs).</summary>
        public static void WhenShown<T>(Action<T> act) where T : Form
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 100;
            timer.Tick += delegate
            {
                foreach (Form open in Application.OpenForms)
                {
                    T form = open as T;
                    if (form != null && form.Visible)
                    {
                        timer.Stop();
                        timer.Dispose();
                        act(form);
                        return;
                    }
                }
            };
            timer.Start();
        }

        /// <summary>Goes to a method of the samples as the user does, and waits for its exceptions.</summary>
        public void ShowMethod(string ns, string type, string method, string exception)
        {
            AddSamples();
            Pick("m_AssembliesList", "ZalriLio.Samples");
            Pick("m_NamespacesList", ns);
            Pick("m_TypesList", type);
            Pick("m_MethodsList", method);
            WaitUntil(delegate { return Shown is ExceptionInfoView && (exception == null || HierarchyNames().Contains(exception)); }, "the hierarchy shows " + exception);
        }

        public void Dispose()
        {
            Form.Close();
            Form.Dispose();
            Application.DoEvents();
        }
    }
}
