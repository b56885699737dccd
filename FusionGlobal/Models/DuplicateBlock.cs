/*
 * Presents a list of Duplicate items as one bindable group and derives its total size, saving tier
 * and file type from the files on disk each time those properties are read. Setting Duplicates
 * subscribes to each item's PropertyChanged, so the group's own IsSelected follows its members.
 * Setting the group's IsSelected pushes the value down to every member. SavingPotential reads
 * AllocatedSpace, which re-reads every file's length on each access, so every binding read costs
 * file system calls.
 */
using AbCommons.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using FusionGlobal.Enums;

namespace FusionGlobal.Models
{
    public class DuplicateBlock : BaseViewModel
    {

        public string BlockName { get; set; }
        public string BlockType { get; set; }

        public SavingPotential SavingPotential
        {
            get
            {
                // The thresholds are 50*1024*1000 = 52,428,800 and 10*1024*1000 = 10,485,760 bytes
                // of combined size. For example, three copies of 5,000,000 bytes sum to
                // 15,000,000, which gives Medium.
                if (AllocatedSpace >= 50 * 1024 * 1000)
                {
                    return SavingPotential.High;
                }

                if (AllocatedSpace >= 10 * 1024 * 1000)
                {
                    return SavingPotential.Medium;
                }
                return SavingPotential.Low;
            }

        }

        public int DuplicateCount => Duplicates.Count();

        public long AllocatedSpace
        {
            get
            {
                long space = 0;
                // Lengths are read from disk on every access. A file that is missing or cannot be
                // read adds 0 instead of failing the whole sum.
                foreach (var duplicate in Duplicates)
                {
                    try
                    {
                        space += new FileInfo(duplicate.FilePath).Length;
                    }
                    catch (Exception e)
                    {
                    }
                }
                return space;
            }
        }

        public string FileType
        {
            get
            {
                if (Duplicates != null && Duplicates.Count > 0)
                {
                    try
                    {
                        // Only the first item's path is inspected; a path that Path.GetExtension
                        // rejects yields an empty string.
                        return Path.GetExtension(Duplicates.First().FilePath);
                    }
                    catch (Exception e)
                    {
                        return "";
                    }
                }
                return "";
            }
        }

        public long SingleAllocatedspace
        {
            get
            {
                try
                {
                    // The size of one copy is read from the first item. An empty or null list or
                    // an unreadable file throws inside the try and gives 0.
                    return new FileInfo(Duplicates.First().FilePath).Length;
                }
                catch (Exception e)
                {
                    return 0;
                }
            }
        }

        private List<Duplicate> _duplicates;
        public List<Duplicate> Duplicates
        {
            get
            {
                return _duplicates;
            }
            set
            {
                // Subscribing here lets changes in member selection update the group's IsSelected
                // through Dup_PropertyChanged.
                if(value != null)
                {
                    foreach (var dup in value)
                    {
                        dup.PropertyChanged += Dup_PropertyChanged;
                    }
                }
                SetProperty(ref _duplicates, value);
            }
        }

        private void Dup_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsSelected")
            {
                // The group counts as selected only when more than one member is selected: with
                // three members, two selected gives true and one gives false. The backing field is
                // written directly because the IsSelected setter would push the value to every
                // member and overwrite their individual choices.
                if (_duplicates.FindAll((p) => p.IsSelected).Count > 1)
                {
                    _isSelected = true;
                }
                else
                {
                    _isSelected = false;
                }
                InvokePropertyChanged("IsSelected");
            }
        }

        private bool _isSelected;
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                // Selecting or clearing the group sets every member to the same value, so any mix
                // of member choices is replaced.
                SetProperty(ref _isSelected, value);
                if (value == true)
                {
                    foreach (Duplicate dup in Duplicates)
                    {
                        dup.IsSelected = true;
                    }
                }
                else
                {
                    foreach (Duplicate dup in Duplicates)
                    {
                        dup.IsSelected = false;
                    }
                }

            }
        }
    }
}
