/*
 * Saved on/off flags for UI milestones, serialized only through their marked fields.
 */
using Newtonsoft.Json;

[JsonObject( MemberSerialization.OptIn )]
public class UIUnlocks
{
    [JsonProperty] public bool m_backFromTree;
    [JsonProperty] public bool m_startGame;
    [JsonProperty] public bool m_storeButton;
    [JsonProperty] public bool m_bonsaiHintShown;
}
