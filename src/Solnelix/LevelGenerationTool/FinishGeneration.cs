/*
 * Post-generation step that sends each line of a configured text as a broadcast message to the
 * level generation object and its children.
 */
using Solnelix.LevelGenerationTool.RoomBuilding;
using System.Collections;
using UnityEngine;

namespace Solnelix.LevelGenerationTool
{
    public class FinishGeneration : LevelGenerationPP
    {
        [Multiline]
        public string broadcastMessages;

        public override IEnumerator OnGenerationComplete()
        {
            string[] messages = broadcastMessages.Split('\n');

            for (int i = 0; i < messages.Length; i++)
            {
                // DontRequireReceiver lets a line with no handler pass without error; the yield
                // waits one frame between messages.
                LevelGeneration.Instance.levelGenObj.BroadcastMessage(messages[i], SendMessageOptions.DontRequireReceiver);
                yield return null;
            }
        }
    }
}
