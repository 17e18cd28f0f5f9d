/*
 * Builds game objects through one factory that is found by type scan. New caches a single
 * instance, choosing the first discovered GameObjectFactory implementation or else the built-in
 * empty Implementation, which relies on the default Construct.
 */
using System;
using System.Linq;
using System.Reflection;
using Lycoris.Backend.Reflections;
using Lycoris.Core.Object.Attributes;
using Lycoris.Discovery.Annotations;

namespace Lycoris.Core.Object
{
    internal interface GameObjectFactory
    {
        private static GameObjectFactory instance;

        public static GameObjectFactory New()
        {
            // The first factory found is reused for every later call.
            if (instance != null) return instance;
            return instance = (GameObjectFactory)Constructors.Construct(
                Classes.FindAllInheriting<GameObjectFactory>(InheritFlags.None)
                    .FirstOrDefault(typeof(Implementation))
            );
        }
        /// <summary>
        /// Runs the constructor, InternalConstruct and the Global attribute check, then fills every
        /// AutoAttached field. Component fields get a fresh component added to the object;
        /// GameObject fields get a newly instantiated child. Enabled is set last, after all
        /// auto-attached members exist.
        /// </summary>
        public T Construct<T>(Func<T> ctor, Attributes.Attributes attributes = null) where T : GameObject
        {
            T gameObject = (T)ctor().InternalConstruct(attributes);
            if (gameObject.Attributes.GetOrDefault(GameObject.Props.Global, false))
                gameObject.InternalFlags |= ObjectFlags.Global;

            
            ObjectMetadata metadata = null;
            foreach (FieldInfo field in Fields.FindAllWith<AutoAttachedAttribute>(gameObject.GetType()))
            {
                Type fieldType = field.FieldType;
                if (fieldType.IsAssignableTo(typeof(Component)))
                {
                    metadata?.AutoFields ?.Add(field.Name, new AutoFieldData(field.Name, field.DeclaringType, DataMemberType.Field, AutoFieldType.Component));
                    var component = (Component)Constructors.Construct(fieldType);
                    gameObject.AddComponent(component);
                    field.SetValue(gameObject, component);
                }
                else if (fieldType.IsAssignableTo(typeof(GameObject)))
                {
                    metadata?.AutoFields ?.Add(field.Name, new AutoFieldData(field.Name, field.DeclaringType, DataMemberType.Field, AutoFieldType.Object));
                    var child = gameObject.Instantiate(() => (GameObject)Constructors.Construct(fieldType));
                    field.SetValue(gameObject, child);
                }
                else
                {
                    throw new NotImplementedException("I don't know what to call this ex");
                }
            }

            gameObject.Enabled = true;
            return gameObject;
        }
        public class Implementation : GameObjectFactory
        {
            
        }
    }
}
