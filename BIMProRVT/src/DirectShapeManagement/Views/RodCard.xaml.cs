/*
 * Card view that adds a resource dictionary to its own resources when a Window's Content property
 * changes. Before building the markup, the constructor hands a descriptor for that property to
 * AddValueChangedWhileLoaded, with OnWindowContentChanged as the callback.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using BradeLia.UI.Extensions;

namespace DirectShapeManagement.Views
{ 
    public partial class RodCard : UserControl
    {
        /// <summary>
        /// Static, so the dictionary is fetched once and shared by every RodCard.
        /// AddBradeliaResourceDictionary fills it on first use.
        /// </summary>
        public static ResourceDictionary BimProResources { get; private set; }

        public RodCard()
        {
            DependencyPropertyDescriptor dependencyPropertyDescriptor =
                DependencyPropertyDescriptor.FromProperty(
                    ContentProperty,
                    typeof(Window));

            this.AddValueChangedWhileLoaded(dependencyPropertyDescriptor, OnWindowContentChanged);

            InitializeComponent();
        }

        private void OnWindowContentChanged(object sender, EventArgs e)
        {
            AddBradeliaResourceDictionary();
        }

        private void AddBradeliaResourceDictionary()
        {
            if (BimProResources == null)
            {
                BimProResources = WPFExtensions.GetBradeLiaResourceDictionary();
            }

            if (Resources?.MergedDictionaries != null)
            {
                Resources.MergedDictionaries.Add(BimProResources);
            }
        }
    }
}
