/*
 * Settings for serializing a hanger report: a description and the header text.
 */
namespace DirectShapeManagement.Serializers.Settings;

public interface IHangerReportSerializingSettings
{
    public string Description { get; }

    public string GetHeader();
}
