namespace MCI
{
    /// <summary>
    /// The duplicate groups: the inventory grid with the group id beside each track and a group
    /// id filter.
    /// </summary>
    public class ucDuplicates : ucBrowse
    {
        public ucDuplicates()
        {
            cbFilterType.Items.Insert(0, "groupid");
            cbFilterType.SelectedIndex = 0;
            Name = "ucDuplicates";
        }

        public override void Fetch()
        {
            cApp.Application.db.FetchDuplicates(this, FilterType, FilterValue);
        }
    }
}
