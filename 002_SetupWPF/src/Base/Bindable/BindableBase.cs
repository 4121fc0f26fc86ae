using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SetupWPF.Base.Bindable
{
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected BindableBase()
        {
        }

        // Starts DoBackgroundWork on the worker right away.
        protected BindableBase(BackgroundWorker worker)
        {
            worker.DoWork += DoBackgroundWork;
            worker.RunWorkerAsync();
        }

        protected virtual void DoBackgroundWork(object sender, DoWorkEventArgs e)
        {
        }

        protected void SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return;
            }

            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
