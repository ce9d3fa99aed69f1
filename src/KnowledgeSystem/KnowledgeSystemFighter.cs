/*
 * Knowledge system that BrainFighter creates for fighters; its ScoreKnowledge override only calls
 * the base, so scoring matches KnowledgeSystemBase.
 */
using UnityEngine;
using LitJson;

namespace KnowledgeSystem
{
    public class KnowledgeSystemFighter : KnowledgeSystemBase
    {
        private const string _cNodeName_MemoryTime = "knowledgeMemoryTime";

        public KnowledgeSystemFighter() : base()
        {
        }

        override protected void ScoreKnowledge(ref Knowledge knowledge)
        {
            base.ScoreKnowledge(ref knowledge);
        }
    }
}
