/*
 * Represents a menu with its name, note and groups, and tells bound views when its selection flag
 * changes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.CompilerServices;

namespace DravoVo.ItemsData
{
    public class MenuItems : INotifyPropertyChanged
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Note { get; set; }

        [NotMapped]
        private bool isSelected;
        [NotMapped]
        public List<MenuGroupItems> Groups { get; set; }

        public bool IsSelected
        {
            get => this.isSelected;
            set
            {
                // Setting the same value returns early, so listeners fire only on a real change.
                if (value == this.isSelected)
                {
                    return;
                }
                this.isSelected = value;
                this.RaisePropertyChanged();
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, which here is IsSelected.
        /// </summary>
        private void RaisePropertyChanged([CallerMemberName] string caller = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(caller));
            }
        }
    }
}
