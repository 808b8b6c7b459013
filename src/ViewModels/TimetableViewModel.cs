/*
 * Holds the timetable screen's state: exams read from DataStore and grouped by qualification into
 * Items, a filter list of qualifications, a sort order, and an edit mode that hides exams before
 * deleting them. Each change method below ends by calling LoadItems, which rereads the store and
 * rebuilds LabelList and Items from scratch. Deletions wait in a private list and reach DataStore
 * only in SaveDeletions. CancelEdit, or leaving the page in edit mode, drops them. Notes are kept
 * apart, in Preferences.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MyExams.Models;
using MyExams.Models.Entities;
using MyExams.Models.IO;
using MyExams.Services;

namespace MyExams.ViewModels
{
    public enum TimetableOrder
    {
        Date,
        AToZ
    }

    public partial class TimetableLabelOption : ObservableObject
    {
        public string? Name { get; set; }

        [ObservableProperty]
        public partial bool IsSelected { get; set; }
    }

    public partial class TimetableViewModel : ObservableObject
    {
        readonly DataStore _dataStore;
        /// <summary>
        /// Holds the exams marked in edit mode. Hiding matches them by Id, so a marked copy hides
        /// the stored exam that has the same Id.
        /// </summary>
        readonly List<Exam> _pendingDeletions = new List<Exam>();

        public TimetableViewModel(DataStore dataStore)
        {
            _dataStore = dataStore;
            LoadItemsCommand = new RelayCommand(LoadItems);
        }

        public string Title => "Timetable";

        public ObservableCollection<Grouping<Exam>> Items { get; } = new ObservableCollection<Grouping<Exam>>();

        public ObservableCollection<TimetableLabelOption> LabelList { get; } = new ObservableCollection<TimetableLabelOption>();

        public TimetableSettings Settings { get; } = new TimetableSettings();

        public IRelayCommand LoadItemsCommand { get; }

        [ObservableProperty]
        public partial bool IsBusy { get; set; }

        [ObservableProperty]
        public partial bool HasNoExams { get; set; }

        [ObservableProperty]
        public partial bool IsEditModeOn { get; set; }

        [ObservableProperty]
        public partial bool IsUpdating { get; set; }

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(CheckIcon))]
        public partial TimetableOrder Order { get; set; }

        /// <summary>The order button's icon: a calendar for date order, letters for A to Z.</summary>
        public string CheckIcon => Order == TimetableOrder.Date ? "\uf073" : "\uf15d";

        /// <summary>
        /// Reads Preferences on every get, so the text survives restarts. The setter stores the
        /// value first and then raises PropertyChanged so that bindings reread it.
        /// </summary>
        public string Notes
        {
            get => Preferences.Default.Get("timetable_notes", "");
            set
            {
                Preferences.Default.Set("timetable_notes", value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Reads the exams again and groups them by qualification, in the chosen order, showing only the
        /// selected labels' groups; exams marked for deletion stay hidden.
        /// </summary>
        public void LoadItems()
        {
            IsBusy = true;
            var exams = _dataStore.GetTimetableItems();
            HasNoExams = exams.Count == 0;

            // Each label's tick is remembered by name before the list is rebuilt, and a
            // qualification seen for the first time starts ticked. For example, if A was unticked
            // and the exams now cover A and B, A stays unticked and B appears ticked. Names are
            // unique because LabelList is built from Distinct values, so ToDictionary never meets
            // a duplicate key.
            var selected = LabelList.ToDictionary(label => label.Name ?? "", label => label.IsSelected);
            LabelList.Clear();
            // Labels are sorted with the default string comparer, whatever order the exams come
            // in.
            foreach (var qualification in exams.Select(exam => exam.qualification).Distinct().OrderBy(q => q))
                LabelList.Add(new TimetableLabelOption { Name = qualification, IsSelected = !selected.TryGetValue(qualification, out var isSelected) || isSelected });

            // An exam shows only if it is not marked for deletion and its qualification's label is
            // ticked.
            var visible = exams.Where(exam => !_pendingDeletions.Any(deleted => deleted.Id == exam.Id)
                && LabelList.Any(label => label.Name == exam.qualification && label.IsSelected));
            // Date order needs no sort here, because GetTimetableItems already returns exams by
            // day and then start time. A to Z re-sorts by subject, ignoring case.
            if (Order == TimetableOrder.AToZ)
                visible = visible.OrderBy(exam => exam.subject, StringComparer.CurrentCultureIgnoreCase);

            Items.Clear();
            // GroupBy keeps the order in which each qualification first appears, and exams keep
            // the chosen order inside their group. In date order, exams B on Mon, A on Tue and B
            // on Wed give group B (Mon, Wed) first, then group A (Tue).
            foreach (var group in visible.GroupBy(exam => exam.qualification))
                Items.Add(new Grouping<Exam>(group.Key, group));
            IsBusy = false;
        }

        public void SetLabels(List<bool> selected)
        {
            // Ticks are matched to labels by position, so the list must follow LabelList's order.
            // Extra entries are ignored, and an empty list, such as a cancelled dialog returns,
            // changes nothing before the reload.
            for (int i = 0; i < LabelList.Count && i < selected.Count; i++)
                LabelList[i].IsSelected = selected[i];
            LoadItems();
        }

        public void SetOrder(TimetableOrder order)
        {
            Order = order;
            LoadItems();
        }

        /// <summary>In edit mode, takes the exam off the list until the deletion is saved or cancelled.</summary>
        public void MarkForDeletion(Exam exam)
        {
            // Marking the same exam twice only adds a duplicate entry; hiding and deleting both
            // match by Id, so the outcome is the same.
            _pendingDeletions.Add(exam);
            LoadItems();
        }

        public void SaveDeletions()
        {
            // Each marked exam is deleted in turn, and DataStore reads and writes its file once
            // per exam.
            foreach (var exam in _pendingDeletions)
                _dataStore.DeleteExam(exam);
            _pendingDeletions.Clear();
            IsEditModeOn = false;
            LoadItems();
        }

        public void CancelEdit()
        {
            _pendingDeletions.Clear();
            IsEditModeOn = false;
            LoadItems();
        }

        /// <summary>
        /// Leaving the page in edit mode drops the unsaved deletions, so the hidden exams show
        /// again the next time the list loads.
        /// </summary>
        public void OnDisappearing()
        {
            if (IsEditModeOn)
                CancelEdit();
        }
    }
}
