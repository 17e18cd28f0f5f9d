/*
 * Contract for anything the renderer draws, with default draw layer, order and type. It also holds
 * the shared comparer that Components uses to keep its drawable list sorted.
 */
using System.Collections.Generic;
using Lycoris.Backend.Reflections;
using Lycoris.Discovery.Annotations;
using Lycoris.Graphics;
using Lycoris.Graphics.Rendering;
using Microsoft.Xna.Framework;

namespace Lycoris.Core.Object;

public interface IDrawable
{
    public static readonly IComparer<IDrawable> Comparer = new DrawableComparer();

    void Draw(IRenderSpan renderSpan);


    #region Draw pipeline

    public DrawLayer DrawLayer => DrawLayer.Default;

    public int DrawOrder => 0;

    public DrawType DrawType => DrawType.Default;

    #endregion

    #region Comparer

    private class DrawableComparer : IComparer<IDrawable>
    {
        /// <summary>
        /// Sorts by descending DrawLayer first. In distance layers, whatever is closer to the
        /// current camera sorts first; in Y- and Z-sort layers, the lower world Y or Z sorts first.
        /// Otherwise the higher DrawOrder goes first: DrawOrder 5 sorts before 2 because
        /// 2.CompareTo(5) is negative. A null on either side compares as equal.
        /// </summary>
        public int Compare(IDrawable x, IDrawable y)
        {
            if (x == null || y == null) return 0;
            if (y.DrawLayer.CompareTo(x.DrawLayer) is var c && c != 0) return c;
            if (x.DrawLayer == DrawLayer.ByDistance3D || x.DrawLayer == DrawLayer.ByDistanceSprite)
            {
                // A drawable that is not a component has no position. A non-component x sorts
                // after a component y, a non-component y after a component x, and two
                // non-components compare as equal.
                if (x is not Component cx) return y is Component ? int.MaxValue : 0;
                if (y is not Component cy) return int.MinValue;
                Vector3 cameraPosition = Engine.Cameras.Current.GameObject.Transform.WorldPosition;
                float distanceX = Vector3.Distance(cameraPosition, cx.GameObject.Transform.WorldPosition);
                float distanceY = Vector3.Distance(cameraPosition, cy.GameObject.Transform.WorldPosition);
                return distanceX.CompareTo(distanceY);
            }

            if (x.DrawLayer == DrawLayer.SpriteYSort)
            {
                if (x is not Component cx) return y is Component ? int.MaxValue : 0;
                if (y is not Component cy) return int.MinValue;
                return cx.GameObject.Transform.WorldPosition.Y.CompareTo(cy.GameObject.Transform.WorldPosition.Y);
            }

            if (x.DrawLayer == DrawLayer.SpriteZSort)
            {
                if (x is not Component cx) return y is Component ? int.MaxValue : 0;
                if (y is not Component cy) return int.MinValue;
                return cx.GameObject.Transform.WorldPosition.Z.CompareTo(cy.GameObject.Transform.WorldPosition.Z);
            }

            return y.DrawOrder.CompareTo(x.DrawOrder);
        }
    }

    #endregion
}
