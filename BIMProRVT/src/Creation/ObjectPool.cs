/*
 * Caches objects of type T by a string id, creating each one on first request. For each key type,
 * a pool holds a generator and an id getter. Get picks the pair by the runtime type of the key
 * object, or else by the first registered type from GetParentTypes. It then computes the id and
 * returns the cached object, or generates and stores a new one. ObjectPool adds an indexer over
 * Get, and FabProObjectSettings holds flags read elsewhere.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BradeLia.Net.Extensions.System_Classes;
using ZalraVel;

namespace Creation
{

	public class FabProObjectSettings
	{
		public bool UseCalculatedValues { get; set; } = true;



		public bool TreatNonBoughtOutCapsAsCuts { get; set; }
		public bool TreatNonBoughtOutNipplesAsCuts { get; set; }
		public bool TreatNonBoughtOutOLetsAsCuts { get; set; }
		public bool UseInterpretedEndPreps { get; set; }
	}



	[Obsolete("Do not use this class for ObjectPool inheritance... Inherit IObjectPool<T> instead.  This class should be sealed later on.")]
	public class ObjectPool<T> : IObjectPool<T>
	{
		public ObjectPool() : base()
		{
		}
		public ObjectPool(Dictionary<Type, (Func<object, T>, Func<object, string>)> objectGeneratorIdGetters) : base(objectGeneratorIdGetters)
		{
		}

		public ObjectPool(Type keyType, Func<object, T> objectGenerator, Func<object, string> idGetter) : base(keyType, objectGenerator, idGetter)
		{
		}



		public T this[object uniqueId]
		{
			get
			{
				return Get(uniqueId);
			}
		}
	}


	public abstract class IObjectPool<T> : IObjectPoolPublicGetter<T>
	{
		/// <summary>
		/// Keyed by the id from the id getter, so two different key objects that yield the same id
		/// share one cached object.
		/// </summary>
		private readonly Dictionary<string, T> _objects;

		protected Dictionary<Type, ValueTuple<Func<object, T>, Func<object, string>>> _objectGeneratorIdGetters;

		public IObjectPool(Type keyType, Func<object, T> objectGenerator, Func<object, string> idGetter)
			: this(new Dictionary<Type, (Func<object, T>, Func<object, string>)> { { keyType, (objectGenerator, idGetter) } }) { }

		public IObjectPool(Dictionary<Type, ValueTuple<Func<object, T>, Func<object, string>>> objectGeneratorIdGetters)
			: this()
		{
			_objectGeneratorIdGetters =
				objectGeneratorIdGetters ?? throw new System.ArgumentNullException(nameof(objectGeneratorIdGetters));
		}

		public IObjectPool()
		{
			_objects = new Dictionary<string, T>();
		}

		/// <summary>
		/// uniqueId must not be null, since its runtime type selects the generator. Returns default
		/// when no registered type matches. A null result from the generator is not cached, so the
		/// generator runs again on the next request for that id.
		/// </summary>
		private protected T Get(object uniqueId)
		{
			var key = _objectGeneratorIdGetters.ContainsKey(uniqueId.GetType()) ?
				uniqueId.GetType() :
				uniqueId.GetType().GetParentTypes().FirstOrDefault(p => _objectGeneratorIdGetters.ContainsKey(p));
			if (key == null)
				return default;
			var _id = _objectGeneratorIdGetters[key].Item2(uniqueId);
			if (_objects.ContainsKey(_id))
				return _objects[_id];
			var obj = _objectGeneratorIdGetters[key].Item1(uniqueId);
			if (obj != null)
				_objects.Add(_id, obj);
			return obj;
		}

		T IObjectPoolPublicGetter<T>.Get(object uniqueId)
		{
			return Get(uniqueId);
		}

		/// <summary>
		/// Returns a new list on each call, so callers can change it without touching the cache.
		/// </summary>
		public List<T> Objects => _objects.Values.ToList();
	}
}
