using System.ComponentModel;
using System.Runtime.CompilerServices;
using Brimeto.FieldLink.Data.Interface;

namespace Brimeto.FieldLink.DataRepository
{
    /// <summary>
    /// The job's Setting rows as one object. Each set raises PropertyChanged, through which
    /// SettingRepository writes the value back to its row.
    /// </summary>
    public class JobSetting : ISetting, INotifyPropertyChanged
    {
        private double horizontalTolerance;
        private double verticalTolerance;

        public event PropertyChangedEventHandler PropertyChanged;

        public double HorizontalTolerance { get => horizontalTolerance; set => Set(ref horizontalTolerance, value); }

        public double VerticalTolerance { get => verticalTolerance; set => Set(ref verticalTolerance, value); }

        private void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
