/*
 * A MonoBehaviour with no members, so attaching it adds no behavior.
 */
using UnityEngine;

namespace MelriRia
{
    public class SalePromoScreen : MonoBehaviour {
    }
}
