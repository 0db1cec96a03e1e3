/*
 * Own game-instance type for LanlenixDay. All behavior comes from JejuSportGameInstance.
 */
using UnityEngine;
using Photon.Realtime;
using Photon.Pun;
using Quarara.UI;
using Quarara.LanlenixDay.UI;
using Quarara.JejuSport.UI;
using UnityEngine.SceneManagement;
namespace Quarara.LanlenixDay
{
    public class LanlenixGameInstance : JejuSport.JejuSportGameInstance
    {
    }
}
