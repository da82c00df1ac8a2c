/*
 * Hands out a random conversation, NPC or statue pair from three arrays filled in the inspector.
 */
using DungeonsOfLoot.Core;
using UnityEngine;

namespace DungeonsOfLoot.Managers.CoreGame
{
	public sealed class ConvosationManager : ManagedObjectBehaviour
	{
		[SerializeField]
		private ConvosationData[] _convosations;
		[SerializeField]
		private NPC[] _npcs;
		[SerializeField]
		private NpcConvosatoinPair[] _statuePairs;

		public override void StartMe(GameObject managers)
		{
		}
		public override void UpdateMe()
		{

		}

		public ConvosationData GetRandomConvosation()
		{
			// Integer Random.Range excludes the maximum, so id runs from 0 to Length-1; an empty
			// array throws on the index.
			var id = Random.Range(0, _convosations.Length);
			return _convosations[id];
		}

		public NPC GetRandomNpc()
		{
			var id = Random.Range(0, _npcs.Length);
			return _npcs[id];
		}

		public NpcConvosatoinPair GetRandomStatue()
		{
			var id = Random.Range(0, _statuePairs.Length);
			return _statuePairs[id];
		}
	}
}
