/*
 * Keeps the pathfinding grid on the game manager's WorldGrid in step with this object's solid
 * colliders. Each active non-trigger collider in its hierarchy has its area regenerated when the
 * object is enabled, shortly after Start, when it is disabled and when it is destroyed. The gizmo
 * for the selected object compares live physics overlaps with the grid's passage map around it.
 */
using System.Collections;
using UnityEngine;

public class PathFindingObstacle : MonoBehaviour
{
    public int size = 3;
    /// <summary>
    /// Overlap mask the gizmo uses when useCstmLayer is set; DefLayer is used otherwise.
    /// </summary>
    public LayerMask CstmLayer = 2097408; //маска для кастомного детекта
    private LayerMask DefLayer = 2097408; //маска для базового детекта в регинерации
    public bool useCstmLayer;

    private void OnEnable()
    {
        if (GameManager.Instance)
        {
            foreach (var col in GetComponentsInChildren<Collider2D>(false))
            {
                if (!col.isTrigger)
                    GameManager.Instance.GetComponent<WorldGrid>().RegenerateArea(col);
            }
        }
    }
    IEnumerator Start()
    {
        // Repeats the pass after 0.02 s of unscaled time, so it also runs while timeScale is 0.
        yield return new WaitForSecondsRealtime(0.02f);
        if (GameManager.Instance)
        {
            foreach (var col in GetComponentsInChildren<Collider2D>(false))
            {
                if (!col.isTrigger)
                    GameManager.Instance.GetComponent<WorldGrid>().RegenerateArea(col);
            }
        }
    }
    private void OnDestroy()
    {
        if (GameManager.Instance)
        {
            foreach (var col in GetComponentsInChildren<Collider2D>(false))
            {
                if (!col.isTrigger)
                    GameManager.Instance.GetComponent<WorldGrid>().RegenerateArea(col);
            }
        }
    }
    private void OnDisable()
    {
        if (GameManager.Instance)
        {
            var cstmGM = GameManager.Instance;
            if (cstmGM == null)
                return;
            foreach (var col in GetComponentsInChildren<Collider2D>(false))
            {
                if (!col.isTrigger)
                    cstmGM.GetComponent<WorldGrid>().RegenerateArea(col);
            }
        }
    }

    public void OnDrawGizmosSelected()
    {
        if (GameManager.Instance)
        {
            Vector2Int centerPosition = new Vector2Int(Mathf.RoundToInt(transform.position.x), Mathf.RoundToInt(transform.position.y));
            int size = this.size;
            // Covers 2 * size cells per axis, from center - size up to center + size - 1; e.g.
            // size 3 around x 10 spans 7 to 12.
            for (int x = centerPosition.x - size; x < centerPosition.x + size; x++)
            {
                for (int y = centerPosition.y - size; y < centerPosition.y + size; y++)
                {

                    // Red when a half-unit box at the cell hits a collider on the chosen mask,
                    // green when the box is empty.
                    Gizmos.color = Physics2D.OverlapBox(new Vector2(x, y), Vector2.one / 2, 0, useCstmLayer ? CstmLayer : DefLayer) ? Color.red : Color.green;

                    // Yellow marks cells where the physics result and passageMap disagree: red yet
                    // passable, or green yet blocked.
                    if ((Gizmos.color == Color.red && GameManager.Instance.GetComponent<WorldGrid>().passageMap[x, y]) || (Gizmos.color == Color.green && !GameManager.Instance.GetComponent<WorldGrid>().passageMap[x, y]))
                    {
                        Gizmos.color = Color.yellow;
                    }

                    Gizmos.DrawCube(new Vector2(x, y), Vector2.one / 2);
                }
            }
        }
    }
}
