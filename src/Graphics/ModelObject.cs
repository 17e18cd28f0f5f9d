/*
 * A game object that, when given a model, passes the same model to its attached renderer as the
 * collection it draws.
 */
using Lycoris.Core.Object;
using Lycoris.Discovery;
using Lycoris.Discovery.Annotations;
using Lycoris.Graphics.Rendering;

namespace Lycoris.Graphics;

public class ModelObject : GameObject
{
	[AutoAttached] public MeshRenderer? Renderer;

	private Object3D? object3D;

	[ShowInUI("Model", PropertyHint.File)]
	public Object3D? Object3D
	{
		get => object3D;
		set => SetObject3D(value);
	}

	public void SetObject3D(Object3D? object3D)
	{
		this.object3D = object3D;
		Renderer.MeshCollection = object3D;
	}
}
