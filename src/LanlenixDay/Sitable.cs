/*
 * Contract for controllers that can be seated. ChairTrigger calls Sit with the seat transform and
 * StandUp to release.
 */
using UnityEngine;

namespace Quarara.LanlenixDay
{
    public interface Sitable
    {
        void Sit(Transform sitting);
        void StandUp();
    }
}
