/*
 * Three JSON payload classes: a script run result (code, line and message, zero and empty by
 * default), a program's source text chosen by its code type, and the lab manager's encrypted
 * content for a project.
 */
using UnityEngine;
using COMMON;
using BRIREREL;
using Newtonsoft.Json;

namespace Module.LAB.Virtual
{
    class ScriptExecuteResultParam
    {
        [JsonProperty]
        public int code;
        [JsonProperty]
        public int line;
        [JsonProperty]
        public string msg;
        public ScriptExecuteResultParam()
        {
            this.code = 0;
            this.line = 0;
            this.msg = "";
        }
    }
    class ProgramContentParam
    {
        [JsonProperty]
        public string content;
        public ProgramContentParam(BRIRERELScratchProject project)
        {
            // Block projects send their Scratch description and Python projects their code; any
            // other code type gives an empty string, not null.
            if (project.CodeType == DspCodeType.BLOCK)
            {
                this.content = project.ScratchDescription;
            }
            else if (project.CodeType == DspCodeType.Python)
            {
                this.content = project.PythonCode;
            }
            else
            {
                this.content = "";
            }
        }
    }
    class RawScratchContentParam
    {
        [JsonProperty]
        public string rawScratchContent;
        public RawScratchContentParam(BRIRERELScratchProject project)
        {
            this.rawScratchContent = BRIRERELLabManager.Instance.EncryptedContentForProject(project);
        }
    }
}
