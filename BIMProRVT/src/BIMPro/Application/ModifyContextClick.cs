/*
 * Routes clicks on contextual ribbon buttons to spool and data commands. getBtnType turns the
 * activated item's Id into a button type. The click handler then builds the matching command
 * object and hands its ExecuteIdling call to FabPro1.QueueAction, instead of running it inside the
 * handler. Only five button types start a command.
 */
using System;
using System.Reflection;
using System.Windows;
using Autodesk.Windows;
using IContextualHelp = Autodesk.Internal.InfoCenter.IContextualHelp;
using BIMPro.Application;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace BIMPro.Application
{
    public static class ModifyContextClick
    {
        #region Contextual Buttons

        /// <summary>
        /// Each case creates its command instance at click time and captures it in the lambda. The
        /// queued action calls ExecuteIdling on that same instance whenever the queue processes it.
        /// </summary>
        public static void FP_ContextualButtons_Click(object sender, UIElementActivatedEventArgs e)
        {
            // Getting input button name
            var btn = getBtnType(e);
            // A type with no case here, including None from a null item or an unrecognised Id,
            // leaves the switch with nothing queued.
            switch (btn)
            {
                case BradeLia.Revit.Ribbon.ModifyFlyoutPanel.BtnType.ItemNumber:
                    var number = new BP.Commands.DataTools.RunItemNumber();
                    ObroLix.HELPERS.Application.FabPro1.QueueAction((() => { number.ExecuteIdling(); }));
                    break;
                case BradeLia.Revit.Ribbon.ModifyFlyoutPanel.BtnType.CreateSpool:
                    var _create = new BP.Commands.Spools.RunCreateSpool();
                    ObroLix.HELPERS.Application.FabPro1.QueueAction((() => { _create.ExecuteIdling(); }));
                    break;
                case BradeLia.Revit.Ribbon.ModifyFlyoutPanel.BtnType.BreakSpool:
                    var _break = new BP.Commands.Spools.RunBreakSpool();
                    ObroLix.HELPERS.Application.FabPro1.QueueAction((() => { _break.ExecuteIdling(); }));
                    break;
                case BradeLia.Revit.Ribbon.ModifyFlyoutPanel.BtnType.ManageSpools:
                    var _manage = new BP.Commands.Spools.RunManageSpools();
                    ObroLix.HELPERS.Application.FabPro1.QueueAction((() => { _manage.ExecuteIdling(); }));
                    break;
                case BradeLia.Revit.Ribbon.ModifyFlyoutPanel.BtnType.SelectAllLike:
                    var _select = new BP.Commands.DataTools.RunSelectAllLike();
                    ObroLix.HELPERS.Application.FabPro1.QueueAction((() => { _select.ExecuteIdling(); }));
                    break;
            }
        }

        /// <summary>
        /// Returns None unless the args, the item and a non-blank Id are all present and the Id
        /// matches a case exactly. String switch matching is case-sensitive, so "id_fpmanagespools"
        /// would not match "id_fpmanageSpools".
        /// </summary>
        private static BradeLia.Revit.Ribbon.ModifyFlyoutPanel.BtnType getBtnType(UIElementActivatedEventArgs input)
        {
            // Pointer to result
            var res = BradeLia.Revit.Ribbon.ModifyFlyoutPanel.BtnType.None;
            // Evaluate input
            if (input != null
                && input.Item != null
                && !String.IsNullOrWhiteSpace(input.Item.Id))
                switch (input.Item.Id)
                {
                    case "id_fpviewspool":
                        res = BradeLia.Revit.Ribbon.ModifyFlyoutPanel.BtnType.ViewSpool;
                        break;

                    case "id_fpbreakspool":
                        res = BradeLia.Revit.Ribbon.ModifyFlyoutPanel.BtnType.BreakSpool;
                        break;
                    case "id_fpcreatespool":
                        res = BradeLia.Revit.Ribbon.ModifyFlyoutPanel.BtnType.CreateSpool;
                        break;
                    case "id_fpinventory":
                        res = BradeLia.Revit.Ribbon.ModifyFlyoutPanel.BtnType.InventoryPush;
                        break;
                    case "id_fpselectalllike":
                        res = BradeLia.Revit.Ribbon.ModifyFlyoutPanel.BtnType.SelectAllLike;
                        break;
                    case "id_fpmanageSpools":
                        res = BradeLia.Revit.Ribbon.ModifyFlyoutPanel.BtnType.ManageSpools;
                        break;
                    case "id_fpitemNumber":
                        res = BradeLia.Revit.Ribbon.ModifyFlyoutPanel.BtnType.ItemNumber;
                        break;
                }
            // Return
            return res;
        }

        #endregion

    }

}
