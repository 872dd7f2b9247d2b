/*
 * Presents a Hanger record to data binding as a set of string properties, each reading from and
 * writing to the wrapped Hanger. Getters replace null, empty or whitespace-only values with the
 * placeholder text in _noData, so a bound view never shows a blank value, while setters pass the
 * value through unchanged. Change notification goes through onChanged, which only the HangerName
 * setter calls. The Hanger must be assigned, normally through the constructor, before any property
 * is read or written.
 */
using BradeLia.Data;

namespace ObroLix.Hangers {
  internal class HangerView : System.ComponentModel.INotifyPropertyChanged {
    #region Events
    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Raises PropertyChanged with the given property name so bindings read that property again;
    /// when nothing has subscribed the call does nothing.
    /// </summary>
    private void onChanged(string sProp) {
      if (PropertyChanged != null)
        PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(sProp));
    }
    #endregion //-----------------------------------------------------------------------

    #region Properties
    public string Description {
      // For example an empty or "   " Description reads back as "No Data", while "Pipe clamp" is
      // returned as is; the same pattern repeats in each string property below.
      get { if (string.IsNullOrWhiteSpace(Hanger.Description)) return _noData; return Hanger.Description; }
      set { Hanger.Description = value; }
    }

    public string ServiceName {
      get { if (string.IsNullOrWhiteSpace(Hanger.ServiceName)) return _noData; return Hanger.ServiceName; }
      set { Hanger.ServiceName = value; }
    }

    public string HangerName {
      get { return (string.IsNullOrWhiteSpace(Hanger.HangerName)) ? _noData : Hanger.HangerName; }
      // This is the only setter that notifies, so a bound view refreshes HangerName at once but
      // shows edits to the other properties only when it next reads them.
      set { Hanger.HangerName = value; onChanged("HangerName"); }
    }

    public string MaterialName {
      get { if (string.IsNullOrWhiteSpace(Hanger.MaterialName)) return _noData; return Hanger.MaterialName; }
      set { Hanger.MaterialName = value; }
    }

    public string GroupName {
      get { if (string.IsNullOrWhiteSpace(Hanger.GroupName)) return _noData; return Hanger.GroupName; }
      set { Hanger.GroupName = value; }
    }

    public string Mark {
      get { if (string.IsNullOrWhiteSpace(Hanger.Mark)) return _noData; return Hanger.Mark; }
      set { Hanger.Mark = value; }
    }

    public string ServiceColor {
      get { if (string.IsNullOrWhiteSpace(Hanger.ServiceColor)) return _noData; return Hanger.ServiceColor; }
      set { Hanger.ServiceColor = value; }
    }

    public string Size {
      get { if (string.IsNullOrWhiteSpace(Hanger.Size)) return _noData; return Hanger.Size; }
      set { Hanger.Size = value; }
    }

    public string RodCount {
      get { if (string.IsNullOrWhiteSpace(Hanger.RodCount)) return _noData; return Hanger.RodCount; }
      set { Hanger.RodCount = value; }
    }

    public string RodSize {
      get { if (string.IsNullOrWhiteSpace(Hanger.RodSize)) return _noData; return Hanger.RodSize; }
      set { Hanger.RodSize = value; }
    }

    public string BottomOfPipeElevation {
      get { if (string.IsNullOrWhiteSpace(Hanger.BottomOfPipeElevation)) return _noData; return Hanger.BottomOfPipeElevation; }
      set { Hanger.BottomOfPipeElevation = value; }
    }

    public string Ancillaries {
      get { if (string.IsNullOrWhiteSpace(Hanger.Ancillaries)) return _noData; return Hanger.Ancillaries; }
      set { Hanger.Ancillaries = value; }
    }

    public string FabricationNotes {
      get { if (string.IsNullOrWhiteSpace(Hanger.FabricationNotes)) return _noData; return Hanger.FabricationNotes; }
      set { Hanger.FabricationNotes = value; }
    }

    public string FabricationComments {
      get { if (string.IsNullOrWhiteSpace(Hanger.FabricationComments)) return _noData; return Hanger.FabricationComments; }
      set { Hanger.FabricationComments = value; }
    }

    public string FabricationDimensionDataDisplay {
      get { if (string.IsNullOrWhiteSpace(Hanger.FabricationDimensionDataDisplay)) return _noData; return Hanger.FabricationDimensionDataDisplay; }
      set { Hanger.FabricationDimensionDataDisplay = value; }
    }

    public string AttachmentsDataDisplay {
      get { if (string.IsNullOrWhiteSpace(Hanger.AttachmentsDataDisplay)) return _noData; return Hanger.AttachmentsDataDisplay; }
      set { Hanger.AttachmentsDataDisplay = value; }
    }
    public string SpoolName {
      get { if (string.IsNullOrWhiteSpace(Hanger.SpoolName)) return _noData; return Hanger.SpoolName; }
      set { Hanger.SpoolName = value; }
    }
    /// <summary>
    /// Every property above dereferences this object, so replacing it swaps the data behind them
    /// all without raising any change notification.
    /// </summary>
    internal Hanger Hanger { get; set; }
    #endregion      

    //---------------------------------------------------------------------------------
    // private members
    private string _noData = "No Data";

    //---------------------------------------------------------------------------------
    public HangerView(Hanger hanger) {
      // No null check is made here, so a null hanger leaves each getter and setter to throw when
      // first used.
      Hanger = hanger;
    }
  }
}
