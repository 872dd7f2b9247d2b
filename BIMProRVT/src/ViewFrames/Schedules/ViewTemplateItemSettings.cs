/*
 * Records a view template name and whether it exists in the model.
 */
namespace ViewFrames.Schedules
{
    public class ViewTemplateItemSettings
    {
        public ViewTemplateItemSettings()
        {
        }
        public string Name { get; set; }

        public bool ExistsInModel { get; set; }
    }

}
