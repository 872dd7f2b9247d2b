/*
 * A lazily created singleton that tracks whether a Revit routing tool is active by watching ribbon
 * tabs. Turning tracking on hooks tab-collection changes and the property changes of tabs whose id
 * is "Modify" or "Route and FillTab"; turning it off unhooks them. isRoutingActive follows tab
 * activation, while isRouteAndFillActive is raised when a Route and Fill tab is added and is
 * lowered only by ClearUnmanagedTracking. On and off calls must alternate, because a repeated call
 * throws InvalidOperationException.
 */
using Autodesk.Windows;
using BradeLia.Net.Extensions.System_Classes;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using UIFramework;

namespace DirectShapeControl.Routing
{
    internal class RoutingController
    {
        private static RoutingController _instance;

        private bool isRouteAndFillActive = false;
        private bool isRoutingActive = false;

        public bool IsRoutingActive => isRoutingActive || isRouteAndFillActive;

        public bool IsTrackingActivated { get; private set; }

        private RoutingController()
        {

        }

        internal static RoutingController GetInstance()
        {
            if (_instance == null)
            {
                _instance = new RoutingController();
            }
            return _instance;
        }

        internal void ClearUnmanagedTracking()
        {
            isRouteAndFillActive = false;
        }

        /// <summary>
        /// IsTrackingActivated is set inside the per-tab action, so it stays false when no matching
        /// tab exists at the time of the call.
        /// </summary>
        internal void TurnOnRoutingTracking()
        {
            if (IsTrackingActivated)
            {
                throw new InvalidOperationException("Tracking is working");
            }
            ComponentManager.Ribbon.Tabs.CollectionChanged += tabCollectionChanged;

            checkAndSetModifyTabAction(tab =>
            {
                tab.PropertyChanged += tabChanged;
                IsTrackingActivated = true;
            });
        }

        internal void TurnOffRoutingTracking()
        {
            if (!IsTrackingActivated)
            {
                throw new InvalidOperationException("Tracking is not working");
            }
            ComponentManager.Ribbon.Tabs.CollectionChanged -= tabCollectionChanged;

            checkAndSetModifyTabAction(tab =>
            {
                tab.PropertyChanged -= tabChanged;
                IsTrackingActivated = false;
            });
        }

        private void checkAndSetModifyTabAction(Action<RibbonTab> action)
        {
            foreach (var tab in ComponentManager.Ribbon.Tabs)
            {
                // Only these two tab ids receive the property-change handler; routing tabs are
                // recognised through their activation events.
                if (tab.Id == "Modify" || tab.Id == "Route and FillTab")
                {
                    action.Invoke(tab);
                }
            }
        }

        private void tabChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is RvtRibbonTab tab)
            {
                if (e.PropertyName == nameof(RvtRibbonTab.IsActive))
                {
                    // A routing tab becoming active raises the flag. It is lowered only when the
                    // Modify tab deactivates while IsRoutingActive is true; other tabs
                    // deactivating leave it set.
                    if (_routingActions.Contains(tab.AutomationName) && tab.IsActive)
                    {
                        isRoutingActive = true;
                    }
                    else if (IsRoutingActive && tab.Title.Equals("Modify") && !tab.IsActive)
                    {
                        isRoutingActive = false;
                    }
                }
            }
        }

        private void tabCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only added tabs are examined; removals never lower isRouteAndFillActive.
            if (e?.NewItems != null && e.NewItems.Count > 0)
            {
                foreach (var item in e.NewItems)
                {
                    if (item is RibbonTab tab && tab.Id == "Route and FillTab")
                    {
                        isRouteAndFillActive = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Matched against a tab's AutomationName, not its Id or Title.
        /// </summary>
        private static readonly IEnumerable<string> _routingActions = new List<string>()
        {
            "Modify | Multi-Point Routing",
            "Modify | Place Duct",
            "Modify | Place Pipe",
            "Modify | Place Conduit",
            "Modify | Place Cable Tray"
        };
    }
}
