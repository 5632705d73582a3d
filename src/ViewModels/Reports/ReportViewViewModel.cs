/*
 * Shows a report file whose path and display name arrive in a navigation parameter, and deletes
 * that file through the save-file service when the view model is destroyed.
 */
using welbeTra.Core.Common.Models.ViewModelParameters;
using welbeTra.Core.PlatformAbstractions;
using welbeTra.Core.ViewModels.Abstract;

namespace welbeTra.Core.ViewModels.Reports
{
    public class ReportViewViewModel:BaseViewModel
    {
        #region Parameters
        public override void Prepare(ViewModelParameter parameter)
        {
            // A null parameter sets both OpenFileUrl and Title to null.
            var p = parameter?.Deserialize<OpenReportToViewParameter>();
            OpenFileUrl = p?.FilePath;
            Title = p?.FileName;
        }
        #endregion

        #region Services

        private readonly ISaveFileService _saveFileService;

        #endregion
        public ReportViewViewModel(ISaveFileService saveFileService)
        {
            _saveFileService = saveFileService;
        }

        private string _openFileUrl;
        public string OpenFileUrl
        {
            get => _openFileUrl;
            set => SetProperty(ref _openFileUrl, value);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // This deletes whatever path OpenFileUrl holds when the view model is destroyed, so
            // reassigning the property beforehand changes which file is removed.
            _saveFileService.DeleteFile(OpenFileUrl);
        }
    }
}
