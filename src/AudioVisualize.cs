using UnityEngine;

/// <summary>
/// The menu's audio visualizer; UIManager hides its panel on the Ranking tab.
/// </summary>
public class AudioVisualize : Singleton<AudioVisualize>
{
    public Transform VisualPanel;
}
