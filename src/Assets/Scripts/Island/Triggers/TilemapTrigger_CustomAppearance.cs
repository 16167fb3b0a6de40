/*
 * A trigger area that changes how things inside it are drawn and which footstep particles they
 * leave. With showHeadOnly on, entering moves body and hand sprites, a creature's hide list or
 * hero sprite, or a container's hide list onto the "Environment" layer. Leaving puts them back on
 * the "Character" or "Mob" layers with fixed sort orders. Entering also sets a creature's footstep
 * particles; leaving clears them or hands over to after-exit particles. collsInMe tracks some
 * colliders so that OnDestroy can undo the effects on those still inside.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TilemapTrigger_CustomAppearance : MonoBehaviour
{
    public bool showHeadOnly;

    public GameObject[] customStepsParticles;

    public float stepsAfterExitTime;
    public GameObject[] customStepsParticles_AfterExit;

    List<Collider2D> collsInMe = new List<Collider2D>();

    public void OnTriggerEnter2D(Collider2D collision)
    {
        if (showHeadOnly)
        {
            if (collision.TryGetComponent(out Character character))
            {
                // All four sprites go to order 99 on the Environment layer. On exit they return to
                // 0 for body and hands and -5 for each single hand.
                character.BodySprite.sortingLayerName = "Environment";
                character.HandsSprite.sortingLayerName = "Environment";
                character.RightHandSprite.sortingLayerName = "Environment";
                character.LeftHandSprite.sortingLayerName = "Environment";
                character.BodySprite.sortingOrder = 99;
                character.HandsSprite.sortingOrder = 99;
                character.RightHandSprite.sortingOrder = 99;
                character.LeftHandSprite.sortingOrder = 99;

                // Only Characters and Player-faction creatures are added to the list.
                collsInMe.Add(collision);
            }
            else if (collision.TryGetComponent(out Creature creature))
            {
                // Layer changes apply only to creatures with a headSprite. The hide list is used
                // when it is non-empty, otherwise heroSprite alone.
                if (creature.headSprite != null)
                {
                    if (creature.underWater_spritesHide != null && creature.underWater_spritesHide.Length > 0)
                        foreach (SpriteRenderer sr in creature.underWater_spritesHide)
                        {
                            sr.sortingLayerName = "Environment";
                        }
                    else
                        creature.heroSprite.sortingLayerName = "Environment";
                }
                if (creature.faction == c.Factions.Player)
                    collsInMe.Add(collision);
            }
            else if (collision.TryGetComponent(out Container container))
            {
                // Container sprites go to order 98, just below the 99 used for characters; exit
                // sets them back to order -35 on Mob.
                if (container.hideUnderWaterSprites != null && container.hideUnderWaterSprites.Count > 0)
                    foreach (SpriteRenderer sr in container.hideUnderWaterSprites)
                    {
                        sr.sortingLayerName = "Environment";
                        sr.sortingOrder = 98;
                    }
            }
        }
        // This runs whether or not showHeadOnly is set, for any object with a Creature component.
        // TempChangeFootstepsStop is called before the area's particles are assigned.
        if (customStepsParticles != null && collision.TryGetComponent(out Creature creat))
        {
            creat.TempChangeFootstepsStop();
            creat.StepsParticles = customStepsParticles;
        }
    }

    public void OnTriggerExit2D(Collider2D collision)
    {
        DisableEffects(collision);
    }

    private void DisableEffects(Collider2D collision)
    {
        // Skips destroyed or inactive colliders, so OnDestroy leaves their sprites and footsteps
        // unchanged.
        if (collision == null || collision.gameObject == null || !collision.gameObject.activeInHierarchy)
            return;

        #region showHeadOnly
        if (showHeadOnly)
        {
            if (collision.TryGetComponent(out Character character))
            {
                character.BodySprite.sortingLayerName = "Character"; // Character sorting layer;
                character.HandsSprite.sortingLayerName = "Character";
                character.RightHandSprite.sortingLayerName = "Character";
                character.LeftHandSprite.sortingLayerName = "Character";
                character.BodySprite.sortingOrder = 0;
                character.HandsSprite.sortingOrder = 0;
                // Single hands go back to -5 while body and hands return to 0, restoring the order
                // between them.
                character.RightHandSprite.sortingOrder = -5;
                character.LeftHandSprite.sortingOrder = -5;

                collsInMe.Remove(collision);
            }
            else if (collision.TryGetComponent(out Creature creature))
            {
                if (creature.headSprite != null)
                {
                    if (creature.underWater_spritesHide != null && creature.underWater_spritesHide.Length > 0)
                    {
                        foreach (SpriteRenderer sr in creature.underWater_spritesHide)
                        {
                            sr.sortingLayerName = "Mob";
                        }
                    }
                    else
                        creature.heroSprite.sortingLayerName = "Mob";

                    if (collsInMe.Contains(collision))
                        collsInMe.Remove(collision);
                }
            }
            else if (collision.TryGetComponent(out Container container))
            {
                if (container.hideUnderWaterSprites != null && container.hideUnderWaterSprites.Count > 0)
                    foreach (SpriteRenderer sr in container.hideUnderWaterSprites)
                    {
                        sr.sortingLayerName = "Mob";
                        sr.sortingOrder = -35;
                    }
            }
        }
        #endregion
        #region customStepsParticles
        if (customStepsParticles != null && collision.TryGetComponent(out Creature creator))
        {
            // When an after-exit time or after-exit particles are set, TempChangeFootsteps
            // receives them. The return then leaves StepsParticles as it is; otherwise the
            // particles are cleared to null.
            if (stepsAfterExitTime != 0 || (customStepsParticles_AfterExit != null && customStepsParticles_AfterExit.Length > 0))
            {
                creator.TempChangeFootsteps(customStepsParticles_AfterExit, stepsAfterExitTime);
                return;
            }
            creator.StepsParticles = null;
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
