/*
 * Declares a pet AI that adds nothing to its AIController base.
 */
using Pathfinding;
using Sirenix.OdinInspector;
using UnityEngine;


public class AI_Pet : AIController
{
}
