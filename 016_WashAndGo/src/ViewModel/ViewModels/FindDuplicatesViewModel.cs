namespace WashAndGo.ViewModel.ViewModels
{
    public class FindDuplicatesViewModel : AbCommons.ViewModels.BaseViewModel
    {
        public FindDuplicatesViewModel(WashAndGoBaseViewModel b, AbLog.Commons.Interfaces.IAbLog l) { }
        public bool Scanning { get; set; }
        public bool Deleting { get; set; }
        public void PrepareScanUI() { }
        public void Scan() { }
    }
}
