/*
 * Extension methods that read and change a node's local position, scale, rotation, colour, sprite,
 * parent, 2D body and trail. Every call looks up the Unity component it needs (Transform,
 * SpriteRenderer, Graphic, Image, Rigidbody2D, TrailRenderer) again, and nothing is cached between
 * calls. Values come in as double and are narrowed to float before they are written. The tweens in
 * Tweeners read and write through these getters and setters on every step, so a change here also
 * changes how Fade, Color, Shake and RotateBy behave.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Telretor
{
    // Operations on a node. Each is written once, on the node; the node form (node.SetPosition)
    // is the same method, and the transform form (transform.SetPosition) hands on to it.
    // Positions, scales and rotations are local.

    public static class Node_Position
    {
        public static void SetPosition(this Node node, double x, double y)
        {
            // Only x and y change. The current z is read back and kept, so the depth set in the
            // scene survives.
            node.transform.localPosition = new Vector3((float)x, (float)y, node.transform.localPosition.z);
        }

        public static void SetPositionX(this Node node, double x)
        {
            // Reads the current y and writes both values back. For a node at (3, 5, 2),
            // SetPositionX(7) gives (7, 5, 2).
            SetPosition(node, x, GetPositionY(node));
        }

        public static void SetPositionY(this Node node, double y)
        {
            SetPosition(node, GetPositionX(node), y);
        }

        public static float GetPositionX(this Node node)
        {
            return node.transform.localPosition.x;
        }

        public static float GetPositionY(this Node node)
        {
            return node.transform.localPosition.y;
        }

        /// <summary>
        /// These forms call GetComponent&lt;Node&gt; on every call. The transform must carry a
        /// Node, because otherwise null is passed on and the node.transform access fails.
        /// </summary>
        public static void SetPosition(this Transform transform, double x, double y) => SetPosition(transform.GetComponent<Node>(), x, y);
        public static void SetPositionX(this Transform transform, double x) => SetPositionX(transform.GetComponent<Node>(), x);
        public static float GetPositionX(this Transform transform) => GetPositionX(transform.GetComponent<Node>());
        public static float GetPositionY(this Transform transform) => GetPositionY(transform.GetComponent<Node>());
    }

    public static class Node_Scale
    {
        public static void SetScale(this Node node, double scale)
        {
            // Sets x and y to the same value, and sets z to 1 whatever it was before.
            node.transform.localScale = new Vector3((float)scale, (float)scale, 1);
        }

        public static void SetScaleY(this Node node, double y)
        {
            // Keeps x, and z is reset to 1.
            node.transform.localScale = new Vector3(node.transform.localScale.x, (float)y, 1);
        }

        public static float GetScale(this Node node)
        {
            // Reads x only. On a node scaled 1, a later SetScaleY(2) leaves this at 1.
            return GetScaleX(node);
        }

        public static float GetScaleX(this Node node)
        {
            return node.transform.localScale.x;
        }

        /// <summary>
        /// Size of the node's sprite in world units, before and after its scale.
        /// </summary>
        public static float GetWidth(this Node node)
        {
            // GetSprite looks at the SpriteRenderer before the Image. The result is the sprite's
            // rect width, or 0 when no sprite is found.
            Sprite sprite = Node_Misc.GetSprite(node);
            return sprite == null ? 0 : sprite.rect.width;
        }

        public static float GetHeight(this Node node)
        {
            Sprite sprite = Node_Misc.GetSprite(node);
            return sprite == null ? 0 : sprite.rect.height;
        }

        public static float GetWidthScaled(this Node node)
        {
            // lossyScale includes the scale of every parent. A sprite 100 wide on a node at 0.5,
            // under a parent at 2, gives 100.
            return GetWidth(node) * node.transform.lossyScale.x;
        }

        public static void SetScale(this Transform transform, double scale) => SetScale(transform.GetComponent<Node>(), scale);
        public static void SetScaleY(this Transform transform, double y) => SetScaleY(transform.GetComponent<Node>(), y);
        public static float GetScale(this Transform transform) => GetScale(transform.GetComponent<Node>());
        public static float GetScaleX(this Transform transform) => GetScaleX(transform.GetComponent<Node>());
        public static float GetWidthScaled(this Transform transform) => GetWidthScaled(transform.GetComponent<Node>());
    }

    public static class Node_Rotation
    {
        public static void SetRotation(this Node node, double angle)
        {
            // The x and y angles are set to zero, so any tilt set on those axes by other code is
            // lost.
            node.transform.localEulerAngles = new Vector3(0, 0, (float)angle);
        }

        public static float GetRotation(this Node node)
        {
            // The engine returns z in the range 0 to 360, so after SetRotation(-90) this reads
            // 270.
            return node.transform.localEulerAngles.z;
        }

        public static void SetRotation(this Transform transform, double angle) => SetRotation(transform.GetComponent<Node>(), angle);
    }

    /// <summary>
    /// The colour of a node is the colour of its sprite, or else of its image or text.
    /// </summary>
    public static class Node_Color
    {
        public static void SetColor(this Node node, Color color)
        {
            // Writes to the SpriteRenderer and also to every Graphic component on the node, not
            // just the first one found.
            SpriteRenderer sprite = node.GetComponent<SpriteRenderer>();
            if (sprite != null)
            {
                sprite.color = color;
            }

            foreach (Graphic graphic in node.GetComponents<Graphic>())
            {
                graphic.color = color;
            }
        }

        public static void SetColor(this Node node, double r, double g, double b, double a)
        {
            SetColor(node, new Color((float)r, (float)g, (float)b, (float)a));
        }

        public static Color GetColor(this Node node)
        {
            // Reading follows a different order from writing. The SpriteRenderer comes first, then
            // the first Graphic, and the result is opaque white when the node has neither.
            SpriteRenderer sprite = node.GetComponent<SpriteRenderer>();
            if (sprite != null)
            {
                return sprite.color;
            }

            Graphic graphic = node.GetComponent<Graphic>();
            return graphic != null ? graphic.color : new Color(1, 1, 1, 1);
        }

        public static void SetFade(this Node node, double alpha)
        {
            // Keeps the colour returned by GetColor and swaps only the alpha. On a node with a
            // SpriteRenderer, the renderer's rgb is therefore also written into its Graphics.
            Color color = GetColor(node);
            SetColor(node, color.r, color.g, color.b, alpha);
        }

        public static float GetFade(this Node node)
        {
            return GetColor(node).a;
        }

        public static void SetColor(this Transform transform, Color color) => SetColor(transform.GetComponent<Node>(), color);
        public static void SetColor(this Transform transform, double r, double g, double b, double a) => SetColor(transform.GetComponent<Node>(), r, g, b, a);
        public static Color GetColor(this Transform transform) => GetColor(transform.GetComponent<Node>());
        public static void SetFade(this Transform transform, double alpha) => SetFade(transform.GetComponent<Node>(), alpha);
    }

    public static class Node_Misc
    {
        public static void ChangeSprite(this Node node, Sprite sprite)
        {
            // A SpriteRenderer and an Image both get the sprite when they are present. With
            // neither component, nothing changes.
            SpriteRenderer renderer = node.GetComponent<SpriteRenderer>();
            if (renderer != null)
            {
                renderer.sprite = sprite;
            }

            Image image = node.GetComponent<Image>();
            if (image != null)
            {
                image.sprite = sprite;
            }
        }

        public static Sprite GetSprite(this Node node)
        {
            // A SpriteRenderer is returned from even when its sprite is null. The Image is read
            // only when the node has no renderer.
            SpriteRenderer renderer = node.GetComponent<SpriteRenderer>();
            if (renderer != null)
            {
                return renderer.sprite;
            }

            Image image = node.GetComponent<Image>();
            return image != null ? image.sprite : null;
        }

        /// <summary>
        /// The node keeps its local position, scale and rotation under the new parent; null puts it
        /// at the scene's root.
        /// </summary>
        public static void SetParent(this Node node, Node parent)
        {
            // With worldPositionStays set to false, the local values are kept as they are, so the
            // node's place in the world moves with the new parent.
            node.transform.SetParent(parent == null ? null : parent.transform, false);
        }

        public static void SetParent(this Transform transform, Node parent) => SetParent(transform.GetComponent<Node>(), parent);
    }

    public static class Node_Physics
    {
        public static void SetSimulate(this Node node, bool simulate)
        {
            // Every physics method needs a Rigidbody2D on the node and looks it up again on each
            // call. With simulated set to false, the body neither moves nor collides.
            node.GetComponent<Rigidbody2D>().simulated = simulate;
        }

        public static void SetVelocity(this Node node, double x, double y)
        {
            // The new velocity replaces the current one rather than adding to it.
            node.GetComponent<Rigidbody2D>().velocity = new Vector2((float)x, (float)y);
        }

        public static float GetVelocityX(this Node node)
        {
            return node.GetComponent<Rigidbody2D>().velocity.x;
        }

        public static float GetVelocityY(this Node node)
        {
            return node.GetComponent<Rigidbody2D>().velocity.y;
        }

        public static void SetGravityScale(this Node node, double scale)
        {
            // This value multiplies the project's 2D gravity for this body, so 0 leaves the body
            // unaffected by gravity.
            node.GetComponent<Rigidbody2D>().gravityScale = (float)scale;
        }

        public static float GetGravityScale(this Node node)
        {
            return node.GetComponent<Rigidbody2D>().gravityScale;
        }

        public static void SetBodyType(this Node node, RigidbodyType2D type)
        {
            node.GetComponent<Rigidbody2D>().bodyType = type;
        }

        public static RigidbodyType2D GetBodyType(this Node node)
        {
            return node.GetComponent<Rigidbody2D>().bodyType;
        }
    }

    public static class Node_Trail
    {
        /// <summary>
        /// With clear, the trail starts again from the node's place instead of its old path.
        /// </summary>
        public static void EnableTrail(this Node node, bool clear)
        {
            // The node needs a TrailRenderer, which is fetched again on each call.
            TrailRenderer trail = node.GetComponent<TrailRenderer>();
            trail.enabled = true;

            if (clear)
            {
                trail.Clear();
            }
        }

        public static void DisableTrail(this Node node)
        {
            node.GetComponent<TrailRenderer>().enabled = false;
        }
    }
}
