/*
 * Holds the counters and current-file details of a check or update run and tells subscribers, such
 * as WPF bindings, when one of them actually changes. Each property setter compares the incoming
 * value with its backing field, stores it only when they differ, then passes its own name to
 * OnPropertyChanged, which raises PropertyChanged. Setting a property to the value it already
 * holds raises nothing.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using UpdaterV3.Controller;
using UpdaterV3;

namespace UpdaterV3
{
    public class FileDataCount : INotifyPropertyChanged
    {
        /// <summary>
        /// These backing fields are public, so assigning one directly changes the value without
        /// raising PropertyChanged; bound controls only refresh when the matching property is set.
        /// </summary>
        public int check;
        public int seccus;
        public int fail;
        public int all;
        public string checkfilename;
        public double checkedsize;
        public int Check
        {
            get { return check; }
            set
            {
                if (check != value)
                {
                    check = value;
                    OnPropertyChanged("Check");
                }
            }
        }

        public int Seccus
        {
            get { return seccus; }
            set
            {
                if (seccus != value)
                {
                    seccus = value;
                    OnPropertyChanged("Seccus");
                }
            }
        }
        public int Fail
        {
            get { return fail; }
            set
            {
                if (fail != value)
                {
                    fail = value;
                    OnPropertyChanged("Fail");
                }
            }
        }
        public int All
        {
            get { return all; }
            set
            {
                if (all != value)
                {
                    all = value;
                    OnPropertyChanged("All");
                }
            }
        }
        public string CheckFileName
        {
            get { return checkfilename; }
            set
            {
                if (checkfilename != value)
                {
                    checkfilename = value;
                    OnPropertyChanged("CheckFileName");
                }
            }
        }
        public double CheckedSize
        {
            get { return checkedsize; }
            set
            {
                if (checkedsize != value)
                {
                    // The comparison uses the unrounded value but the stored value is rounded:
                    // setting 2.456 stores 2.46 and raises the event, and setting 2.456 again
                    // compares it to 2.46, finds them unequal and raises the event once more.
                    checkedsize = Math.Round(value, 2);
                    OnPropertyChanged("CheckedSize");
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the null-conditional call does nothing; the name passed must
            // match the property name exactly for a binding to pick up the change.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
