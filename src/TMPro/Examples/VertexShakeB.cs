/*
 * Jitters TextMeshPro text every 0.1 seconds: each line gets a small random rotation about its
 * center and each visible character a random scale about its own center. A coroutine started in
 * Start builds a buffer of vertex arrays from the text's current geometry and uploads it. An event
 * subscription held between OnEnable and OnDisable flags text regeneration so the buffer is
 * reallocated. Awake fetches the text component before Start uses it.
 */
using UnityEngine;
using TMPro;
using System.Collections;


namespace TMPro.Examples
{

    public class VertexShakeB : MonoBehaviour
    {
        /// <summary>
        /// Text component on this object, fetched in Awake and read by the coroutine.
        /// </summary>
        private TMP_Text m_TextComponent;

        /// <summary>
        /// Set by the text-changed event, then read and cleared by the coroutine to reallocate its
        /// buffers.
        /// </summary>
        private bool hasTextChanged;


        public float AngleMultiplier = 1.0f;
        public float SpeedMultiplier = 1.0f;
        public float CurveScale = 1.0f;

        void Awake()
        {
            m_TextComponent = GetComponent<TMP_Text>();

        }

        void OnEnable()
        {
            // Subscribe to event fired when text object has been regenerated.
            TMPro_EventManager.TEXT_CHANGED_EVENT.Add(ON_TEXT_CHANGED);
        }

        void OnDisable()
        {
            // UnSubscribe to event fired when text object has been regenerated.
            TMPro_EventManager.TEXT_CHANGED_EVENT.Remove(ON_TEXT_CHANGED);
        }


        void Start()
        {
            StartCoroutine(AnimateVertexPositions());
        }

        /// <summary>
        /// The event fires for every TMP text object, so only changes to this component set the
        /// flag.
        /// </summary>
        void ON_TEXT_CHANGED(Object obj)
        {
            if (obj == m_TextComponent)
                hasTextChanged = true;
        }

        /// <summary>
        /// Method to animate vertex positions of a TMP Text object.
        /// </summary>

        IEnumerator AnimateVertexPositions()
        {
            // Forces mesh generation so textInfo is filled before the first read.
            m_TextComponent.ForceMeshUpdate();

            TMP_TextInfo textInfo = m_TextComponent.textInfo;

            // One output array per mesh (the main text plus any sub-meshes), filled on the first
            // pass because hasTextChanged starts true.
            Vector3[][] copyOfVertices = new Vector3[0][];

            hasTextChanged = true;

            while (true)
            {
                if (hasTextChanged)
                {
                    // Upadate Geometry
                    if (copyOfVertices.Length < textInfo.meshInfo.Length)
                        copyOfVertices = new Vector3[textInfo.meshInfo.Length][];

                    // The outer array only grows; inner arrays are reallocated to the current
                    // vertex counts.
                    for (int i = 0; i < textInfo.meshInfo.Length; i++)
                    {
                        int length = textInfo.meshInfo[i].vertices.Length;
                        copyOfVertices[i] = new Vector3[length];
                    }

                    hasTextChanged = false;
                }


                int characterCount = textInfo.characterCount;

                // If No Characters then just yield and wait for some text to be added
                if (characterCount == 0)
                {
                    // For empty text, poll again after a quarter second without touching the mesh.
                    yield return new WaitForSeconds(0.25f);
                    continue;
                }


                // Iterate through each line of the text.
                int lineCount = textInfo.lineCount;

                for (int lineIndex = 0; lineIndex < lineCount; lineIndex++)
                {
                    int firstCharIndex = textInfo.lineInfo[lineIndex].firstCharacterIndex;
                    int lastCharIndex = textInfo.lineInfo[lineIndex].lastCharacterIndex;

                    // Midpoint of the first character's bottom-left and the last character's
                    // top-right, the center of the line's box, which the line rotates about.
                    Vector3 avgCharPosition = (textInfo.characterInfo[firstCharIndex].bottomLeft + textInfo.characterInfo[lastCharIndex].topRight) / 2;

                    // Quaternion.Euler takes degrees, so each line tilts by at most a quarter
                    // degree, re-rolled every tick.
                    var randomAngle = Random.Range(-0.25f, 0.25f);

                    Quaternion lineRotation = Quaternion.Euler(0, 0, randomAngle);


                    Matrix4x4 matrix = Matrix4x4.identity;


                    // Corners are read from textInfo, which this loop never writes, so each tick
                    // starts from the unaltered layout and the jitter does not accumulate.
                    for (int i = firstCharIndex; i <= lastCharIndex; i++)
                    {
                        // Skip characters that are not visible and thus have no geometry to manipulate.
                        if (!textInfo.characterInfo[i].isVisible)
                            continue;

                        // Retrieve the index of the first vertex of the current character.
                        int vertexIndex = textInfo.characterInfo[i].vertexIndex;

                        // Get the index of the material / sub text object used by this character.
                        int meshIndex = textInfo.characterInfo[i].materialReferenceIndex;

                        // Get a reference to the vertices.
                        Vector3[] vertices = textInfo.meshInfo[meshIndex].vertices;

                        // Get the center of the character
                        Vector3 charMid = (vertices[vertexIndex + 0] + vertices[vertexIndex + 2]) / 2;


                        // Cache a copy of the un-altered vertices.
                        copyOfVertices[meshIndex][vertexIndex + 0] = vertices[vertexIndex + 0] - charMid;
                        copyOfVertices[meshIndex][vertexIndex + 1] = vertices[vertexIndex + 1] - charMid;
                        copyOfVertices[meshIndex][vertexIndex + 2] = vertices[vertexIndex + 2] - charMid;
                        copyOfVertices[meshIndex][vertexIndex + 3] = vertices[vertexIndex + 3] - charMid;

                        // Get a random scale.
                        var transformScale = Random.Range(0.95f, 1.05f);
                        // Uniform scale between 0.95 and 1.05, re-rolled per character per tick
                        // and applied to the corners relative to the character's center.
                        matrix = Matrix4x4.TRS(Vector3.one, Quaternion.identity, Vector3.one * transformScale);

                        copyOfVertices[meshIndex][vertexIndex + 0] = matrix.MultiplyPoint3x4(copyOfVertices[meshIndex][vertexIndex + 0]);
                        copyOfVertices[meshIndex][vertexIndex + 1] = matrix.MultiplyPoint3x4(copyOfVertices[meshIndex][vertexIndex + 1]);
                        copyOfVertices[meshIndex][vertexIndex + 2] = matrix.MultiplyPoint3x4(copyOfVertices[meshIndex][vertexIndex + 2]);
                        copyOfVertices[meshIndex][vertexIndex + 3] = matrix.MultiplyPoint3x4(copyOfVertices[meshIndex][vertexIndex + 3]);

                        // Shift back to pivot
                        copyOfVertices[meshIndex][vertexIndex + 0] += charMid;
                        copyOfVertices[meshIndex][vertexIndex + 1] += charMid;
                        copyOfVertices[meshIndex][vertexIndex + 2] += charMid;
                        copyOfVertices[meshIndex][vertexIndex + 3] += charMid;


                        // First shift first to 0,0 to apply line rotation
                        
                        copyOfVertices[meshIndex][vertexIndex + 0] -= avgCharPosition;
                        copyOfVertices[meshIndex][vertexIndex + 1] -= avgCharPosition;
                        copyOfVertices[meshIndex][vertexIndex + 2] -= avgCharPosition;
                        copyOfVertices[meshIndex][vertexIndex + 3] -= avgCharPosition;

                        // Every character on the line gets the same rotation, so the line tilts as
                        // a unit around avgCharPosition.
                        matrix = Matrix4x4.TRS(Vector3.one, lineRotation, Vector3.one);

                        copyOfVertices[meshIndex][vertexIndex + 0] = matrix.MultiplyPoint3x4(copyOfVertices[meshIndex][vertexIndex + 0]);
                        copyOfVertices[meshIndex][vertexIndex + 1] = matrix.MultiplyPoint3x4(copyOfVertices[meshIndex][vertexIndex + 1]);
                        copyOfVertices[meshIndex][vertexIndex + 2] = matrix.MultiplyPoint3x4(copyOfVertices[meshIndex][vertexIndex + 2]);
                        copyOfVertices[meshIndex][vertexIndex + 3] = matrix.MultiplyPoint3x4(copyOfVertices[meshIndex][vertexIndex + 3]);

                        // Shift back to place
                        copyOfVertices[meshIndex][vertexIndex + 0] += avgCharPosition;
                        copyOfVertices[meshIndex][vertexIndex + 1] += avgCharPosition;
                        copyOfVertices[meshIndex][vertexIndex + 2] += avgCharPosition;
                        copyOfVertices[meshIndex][vertexIndex + 3] += avgCharPosition;

                    }





                }

                // Upload the mesh with the revised information
                for (int i = 0; i < textInfo.meshInfo.Length; i++)
                {
                    // Assigns each modified copy to its mesh, then UpdateGeometry hands that mesh
                    // back to the text component at index i.
                    textInfo.meshInfo[i].mesh.vertices = copyOfVertices[i];
                    m_TextComponent.UpdateGeometry(textInfo.meshInfo[i].mesh, i);
                }

                // Fixed 0.1 s tick, independent of frame rate.
                yield return new WaitForSeconds(0.1f);
            }
        }

    }
}
