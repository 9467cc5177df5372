namespace MPO_Editor.Model.Editor.Settings
{
    /// <summary>
    /// Marks the settings of an effect. ToString gives the text shown in the effects history.
    /// </summary>
    public interface IEffectSettings
    {
    }
}
