/*
 * Picks a row background for a deletion candidate by comparing it with the item before it in the
 * default view of the bound collection (values[1]). The shade flips between white and grey
 * whenever Group changes, so each run of same-group candidates shares one shade. The chosen brush
 * is also stored on the candidate, where the following row reads it back.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using WashFusion.Model;

namespace WashFusion.ViewModel.Converter
{
    public class CandidateColorConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            DeletionCandidate cand = values[0] as DeletionCandidate;
            DeletionCandidate lastCand = null;
            ICollectionView view = CollectionViewSource.GetDefaultView(values[1]);
            int posCur;
            // Moves the view's current item as a side effect; a candidate not in the view is
            // painted black.
            if (view.MoveCurrentTo(cand))
            {
                posCur = view.CurrentPosition;
                if (posCur > 0)
                {
                    view.MoveCurrentToPrevious();
                    lastCand = (DeletionCandidate)view.CurrentItem;
                }
            }
            else
            {
                cand.BgColor = Brushes.Black;
                return Brushes.Black;
            }
            // Example: groups 1, 1, 2, 2, 3 give white, white, grey, grey, white.
            if (posCur > 0)
            {
                if (cand.Group == lastCand.Group)
                {
                    // Reference comparison: only the shared Brushes.White counts as white, since
                    // grey is a fresh brush each time.
                    if (lastCand.BgColor == Brushes.White)
                    {
                        cand.BgColor = Brushes.White;
                    }
                    else
                    {
                        cand.BgColor = new SolidColorBrush(Color.FromRgb(181, 181, 181));
                    }
                }
                else
                {
                    if (lastCand.BgColor == Brushes.White)
                    {
                        cand.BgColor = new SolidColorBrush(Color.FromRgb(181, 181, 181));
                    }
                    else
                    {
                        cand.BgColor = Brushes.White;
                    }
                }
            }
            else
            {
                cand.BgColor = Brushes.White;
            }
            return cand.BgColor;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
