/*
 * Error dialog that lists failed items in its table. PopulateTable binds the typed list directly
 * and also copies it into an object-typed list for export. The Export button passes that copy to
 * DocUtils.ExportErrorsToExcel and closes. OK, Return or Escape just close.
 */
using ObroLix.BRADELIA.WPF.Controls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ObroLix.HELPERS.UI
{
    /// <summary>
    /// Interaction logic for RunErrorDlg.xaml
    /// </summary>
    public partial class RunErrorDlg : BIMProWindow
    {
        /// <summary>
        /// Stays null until PopulateTable runs, so exporting before that passes null.
        /// </summary>
        List<ErrorObject<Object>> m_lErrors = null;
        internal RunErrorDlg()
        {
            InitializeComponent();
        }

        internal void PopulateTable<T>(List<ErrorObject<T>> lFailed)
        {
            // A List<ErrorObject<T>> is not a List<ErrorObject<object>>, since generic classes are
            // invariant, so the items are copied into the object-typed list.
            convertErrors<T>(lFailed);
            pFailed.ItemsSource = lFailed;
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            Key eKey = e.Key;
            switch (eKey)
            {
                case Key.Return:
                case Key.Escape:
                    Close();
                    break;

                default:
                    break;
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            DocUtils.ExportErrorsToExcel(m_lErrors);
            Close();
        }

        private void convertErrors<T>(List<ErrorObject<T>> lErrorList)
        {
            // Each call replaces the previous copy, so only the latest table is exported.
            m_lErrors = new List<ErrorObject<Object>>();

            foreach (ErrorObject<T> errObj in lErrorList)
            {
                // Copies ObjectType, ObjectName, ObjectID and Error and nothing else.
                ErrorObject<Object> newErr = new ErrorObject<object>();
                newErr.ObjectType = errObj.ObjectType;
                newErr.ObjectName = errObj.ObjectName;
                newErr.ObjectID = errObj.ObjectID;
                newErr.Error = errObj.Error;

                m_lErrors.Add(newErr);
            }
        }
    }
}
