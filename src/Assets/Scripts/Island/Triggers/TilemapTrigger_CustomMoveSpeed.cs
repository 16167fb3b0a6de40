/*
 * A trigger area that sets a floor speed modifier and surface type on each controller entering it,
 * unless the controller's ignoreSurface flags include this surface. Leaving resets the surface to
 * Ground and the modifier to 1. Player-faction colliders are tracked so that OnDestroy can reset
 * those still inside.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TilemapTrigger_CustomMoveSpeed : MonoBehaviour
{
    public AudioClip[] customStepSounds;

    public FloorSurfaceTypes surfaceType;

    public float customSpeed = 1;
    public bool useCustomSpeed;

    List<Collider2D> collsInMe = new List<Collider2D>();

    public void OnTriggerEnter2D(Collider2D collision)
    {
        // HasFlag checks surfaceType against the controller's ignoreSurface flag set; a matching
        // controller is left untouched both on entry and exit.
        if (useCustomSpeed && collision.TryGetComponent(out Controller controller) && !controller.ignoreSurface.HasFlag(surfaceType))
        {
            if (controller._creature.faction == c.Factions.Player)
                collsInMe.Add(collision);

            controller.speed_modFloor = customSpeed;

            controller._creature.currentFloorType = surfaceType;
        }
    }

    public void OnTriggerExit2D(Collider2D collision)
    {
        DisableEffects(collision);
    }

    private void DisableEffects(Collider2D collision)
    {
        if (collision == null || collision.gameObject == null || !collision.gameObject.activeInHierarchy)
            return;

        #region custom move speed
        if (useCustomSpeed && collision.TryGetComponent(out Controller controller) && !controller.ignoreSurface.HasFlag(surfaceType))
        {
            if (collsInMe.Contains(collision))
                collsInMe.Remove(collision);

            // Resets to fixed defaults rather than earlier values. With overlapping areas, leaving
            // one resets the controller even while it is still inside another.
            controller._creature.currentFloorType = FloorSurfaceTypes.Ground;
            controller.speed_modFloor = 1;
        }
        #endregion
    }

    private void OnDestroy()
    {
        // Walks backwards because DisableEffects removes entries from collsInMe during the loop.
        if (collsInMe.Count > 0)
            for (int i = collsInMe.Count - 1; i >= 0; i--)
                DisableEffects(collsInMe[i]);
    }
}
