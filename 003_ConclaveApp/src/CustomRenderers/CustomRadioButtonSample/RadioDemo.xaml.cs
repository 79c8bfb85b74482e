/*
 * View model for a radio group demo. It fills two int-keyed dictionaries, one of field labels and
 * one of answer choices, and exposes them together with a selected index, raising PropertyChanged
 * on each assignment.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;


namespace ConclaveApp.CustomRenderers.CustomRadioButtonSample
{
    class RadioGroupDemoViewModel : INotifyPropertyChanged
    {
        Dictionary<int, string> myList;
        Dictionary<int, string> myradio;
        int selectedIndex;
        public RadioGroupDemoViewModel()
        {
            myList = new Dictionary<int, string>();
            MyRadio = new Dictionary<int, string>();
            // Set on the field, not the property, so SelectedIndex reads -1 until it is first
            // assigned; going through the setter would turn -1 into 0.
            selectedIndex = -1;
            LoadData();
            RadioData();
        }

        /// <summary>
        /// Runs once from the constructor. Dictionary.Add throws on an existing key, so a second
        /// call would fail.
        /// </summary>
        void LoadData()
        {
            MyList.Add(0, "Organisation");
            MyList.Add(1, "Name");
        }
        void RadioData()
        {
            MyRadio.Add(0, "No");
            MyRadio.Add(1, "Yes");
            MyRadio.Add(2, "I don't Know");
        }
        public Dictionary<int, string> MyList
        {
            set
            {
                myList = value;
                NotifyPropertyChanged("MyList");
            }
            get { return myList; }
        }

        public Dictionary<int, string> MyRadio
        {
            set
            {
                myradio = value;
                NotifyPropertyChanged("MyRadio");
            }
            get { return myradio; }
        }

        public int SelectedIndex
        {
            set
            {
                // A request for no selection (-1) becomes the first entry, key 0, so once assigned
                // the index is not -1.
                if (value == -1)
                {
                    selectedIndex = 0;
                    NotifyPropertyChanged("SelectedIndex");
                }
                else
                {
                    selectedIndex = value;
                    NotifyPropertyChanged("SelectedIndex");
                }
            }
            get { return selectedIndex; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
