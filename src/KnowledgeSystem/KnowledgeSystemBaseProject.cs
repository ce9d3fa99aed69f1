using UnityEngine;
using KnowledgeSystem;

namespace KnowledgeSystem
{
    public class KnowledgeSystemBaseProject : KnowledgeSystemBase
    {
        private const string _cNodeName_MemoryTime = "knowledgeMemoryTime";

        public KnowledgeSystemBaseProject() : base()
        {
        }

        override public void Initialise(ActorBase actorOwner, BrainActorBase brainOwner, LitJson.JsonData data)
        {
            base.Initialise(actorOwner, brainOwner, data);

            if (data == null)
            {
                return;
            }

            _dummyData = data.TryGet(_cNodeName_MemoryTime);
            if (_dummyData != null) { _memoryTime = (float)_dummyData; }
#if UNITY_EDITOR
            else
            {
                Debug.LogError(actorOwner.name + " : could not retrieve knowledge system default value - memory time");
            }
#endif
        }

        override protected void ScoreKnowledge(ref Knowledge knowledge)
        {
            base.ScoreKnowledge(ref knowledge);
        }
    }
}
