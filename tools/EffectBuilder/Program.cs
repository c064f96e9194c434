/*
 * Compiles each .fx effect source under a source folder into a MonoGame .xnb holding an MGFX
 * effect. Main builds the files in ordinal order and calls Build on each one. Build reads the '@'
 * lines into parameters, shaders and techniques, and has MakeGlsl turn each shader section into
 * final GLSL, which Validate checks when glslangValidator runs. Build then writes constant
 * buffers, shaders, parameters and techniques (passes through WritePass) into an MGFX body wrapped
 * in an XNB header. m_validate and m_programs are static, so a missing validator or a program key
 * stays in effect for every later file of the run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace EffectBuilder
{
    /// <summary>
    /// Writes MonoGame DesktopGL effects (an .xnb holding MGFX v10, OpenGL profile, laid out as in
    /// MGFX-FORMAT.md) from the project's GLSL effect sources, because MonoGame's effect compiler
    /// does not run here. Usage: EffectBuilder srcdir outdir; srcdir/a/B.fx becomes outdir/a/B.xnb.
    ///
    /// A .fx file holds one effect. Lines starting with '@' declare it; every other line belongs to
    /// the GLSL 1.10 of the last @vertex/@fragment section (before the first one they are comments):
    ///   @param type Name [initial values]   float, float2, float3, float4, float4x4, bool, int, or
    ///                                       texture2D [wrap|clamp|mirror] [linear|point] (a baked
    ///                                       sampler state when given)
    ///   @technique Name
    ///   @pass Name VertexShader FragmentShader [blend=Opaque|AlphaBlend|Additive|NonPremultiplied]
    ///         [depth=Default|DepthRead|None] [cull=None|CullClockwise|CullCounterClockwise]
    ///   @vertex Name, @fragment Name
    /// The GLSL uses parameters by name (they are #defined onto the stage's uniform array, bools as
    /// bool expressions), texture parameters as sampler2D, declares vertex inputs HLSL-like as
    /// "attribute vec4 Position : POSITION0;" and ends each vertex shader with MG_POSFIXUP();.
    /// </summary>
    class Program
    {
        class Param
        {
            public string Type;
            public string Name;
            public string[] Args;
        }

        class Shader
        {
            public bool Vertex;
            public string Name;
            /// <summary>
            /// The 1-based .fx line of the section's first source line, used in error messages and
            /// for the #line directive.
            /// </summary>
            public int Line;
            public StringBuilder Source = new StringBuilder();
            public string Glsl;
            /// <summary>
            /// The position in Build's shaders list, which is also the shader's index in the
            /// written shader table that passes refer to.
            /// </summary>
            public int Index;
            public List<int[]> Uniforms = new List<int[]>();  // parameter index, byte offset
            /// <summary>
            /// Bytes of the constant buffer, 16 per vec4 register; it is 0 when the shader uses no
            /// non-texture parameter.
            /// </summary>
            public int UniformSize;
            public List<Param> Samplers = new List<Param>();
            public List<object[]> Attributes = new List<object[]>();  // name, usage, usage index
        }

        class Pass
        {
            public string[] Words;
            public int Line;
        }

        // class, type, rows, columns, registers, GLSL suffix of the register
        static readonly Dictionary<string, object[]> m_types = new Dictionary<string, object[]>
        {
            { "float", new object[] { 0, 3, 1, 1, 1, ".x" } },
            { "float2", new object[] { 1, 3, 1, 2, 1, ".xy" } },
            { "float3", new object[] { 1, 3, 1, 3, 1, ".xyz" } },
            { "float4", new object[] { 1, 3, 1, 4, 1, "" } },
            { "float4x4", new object[] { 2, 3, 4, 4, 4, "" } },
            { "bool", new object[] { 0, 1, 1, 1, 1, ".x" } },
            { "int", new object[] { 0, 2, 1, 1, 1, ".x" } },
            { "texture2D", new object[] { 3, 7, 0, 0, 0, "" } },
        };

        /// <summary>
        /// The position in this array is the usage number written for an attribute: POSITION 0,
        /// COLOR 1, TEXCOORD 2, and so on.
        /// </summary>
        static readonly string[] m_usages = { "POSITION", "COLOR", "TEXCOORD", "NORMAL", "BINORMAL", "TANGENT", "BLENDINDICES", "BLENDWEIGHT" };

        /// <summary>
        /// Set to false for the rest of the run the first time glslangValidator cannot be started.
        /// </summary>
        static bool m_validate = true;

        // Linked programs are cached by MonoGame under vsHash | psHash, over every effect loaded.
        static Dictionary<int, string> m_programs = new Dictionary<int, string>();

        static int Main(string[] args)
        {
            // Exit codes are 2 for bad arguments and 1 for the first failing effect, after which
            // later files are not built; 0 means success.
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: EffectBuilder srcdir outdir");
                return 2;
            }
            string[] files = Directory.GetFiles(args[0], "*.fx", SearchOption.AllDirectories);
            // The ordinal sort fixes the build order, and with it which effect reports a
            // program-key clash found through the shared m_programs.
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string file in files)
            {
                try
                {
                    // Keeps the relative folder, so srcdir/a/B.fx becomes a/B.xnb under outdir.
                    string asset = Path.ChangeExtension(Path.GetRelativePath(args[0], file), ".xnb");
                    string target = Path.Combine(args[1], asset);
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    File.WriteAllBytes(target, Build(file));
                }
                catch (Exception e)
                {
                    // Messages from Error and Validate already start with the file path; others,
                    // such as a wrong count of initial values, get it prefixed here.
                    Console.Error.WriteLine(e.Message.StartsWith(file) ? e.Message : file + ": error: " + e.Message);
                    return 1;
                }
            }
            Console.WriteLine("EffectBuilder: " + files.Length + " effects written to " + args[1] + (m_validate ? "" : " (glslangValidator not found: GLSL not validated)"));
            return 0;
        }

        static Exception Error(string file, int line, string message)
        {
            return new Exception(file + "(" + line + "): error: " + message);
        }

        static byte[] Build(string file)
        {
            var parameters = new List<Param>();
            var shaders = new List<Shader>();
            var techniques = new List<KeyValuePair<string, List<Pass>>>();
            Shader current = null;
            string[] lines = File.ReadAllLines(file);
            // Lines not starting with '@' join the current shader. Before the first @vertex or
            // @fragment, current is null and such lines are dropped. @technique and @pass do not
            // end a section, so source lines after them still join the last shader.
            for (int i = 0; i < lines.Length; i++)
            {
                if (!lines[i].StartsWith("@"))
                {
                    if (current != null)
                        current.Source.Append(lines[i]).Append('\n');
                    continue;
                }
                // A null separator splits on any whitespace with empty entries removed: "@pass P0
                // VS FS blend=Additive" gives pass, P0, VS, FS, blend=Additive.
                string[] w = lines[i].Substring(1).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                // An unknown @param type, a @pass before any @technique, or a word count outside
                // these forms falls through to the last else and stops the build with that line's
                // number.
                if (w[0] == "param" && w.Length >= 3 && m_types.ContainsKey(w[1]))
                    parameters.Add(new Param { Type = w[1], Name = w[2], Args = w.Skip(3).ToArray() });
                else if (w[0] == "technique" && w.Length == 2)
                    techniques.Add(new KeyValuePair<string, List<Pass>>(w[1], new List<Pass>()));
                else if (w[0] == "pass" && w.Length >= 4 && techniques.Count > 0)
                    techniques.Last().Value.Add(new Pass { Words = w.Skip(1).ToArray(), Line = i + 1 });
                else if ((w[0] == "vertex" || w[0] == "fragment") && w.Length == 2)
                {
                    // i is the 0-based index of the @vertex or @fragment line, so i + 2 is the
                    // 1-based number of the line after it.
                    current = new Shader { Vertex = w[0] == "vertex", Name = w[1], Line = i + 2, Index = shaders.Count };
                    shaders.Add(current);
                }
                else
                    throw Error(file, i + 1, "cannot read '" + lines[i] + "'");
            }

            // This must run before any writing, because it fills Glsl, Uniforms, UniformSize,
            // Samplers and Attributes, which the tables below read.
            foreach (Shader shader in shaders)
                MakeGlsl(file, shader, parameters);

            var body = new MemoryStream();
            var writer = new BinaryWriter(body);

            // Constant buffers: one per shader, holding the parameters that shader uses.
            var buffered = shaders.Where(s => s.UniformSize > 0).ToList();
            // Each buffer entry holds the uniform array name, its byte size, and a (parameter
            // index, byte offset) pair for each uniform.
            writer.Write(buffered.Count);
            foreach (Shader shader in buffered)
            {
                writer.Write(shader.Vertex ? "vs_uniforms_vec4" : "ps_uniforms_vec4");
                writer.Write((short)shader.UniformSize);
                writer.Write(shader.Uniforms.Count);
                foreach (int[] uniform in shader.Uniforms)
                {
                    writer.Write(uniform[0]);
                    writer.Write((ushort)uniform[1]);
                }
            }

            writer.Write(shaders.Count);
            foreach (Shader shader in shaders)
            {
                writer.Write(shader.Vertex);
                // Encoding.ASCII writes any non-ASCII character of the GLSL as '?'.
                byte[] code = Encoding.ASCII.GetBytes(shader.Glsl);
                writer.Write(code.Length);
                writer.Write(code);
                writer.Write((byte)shader.Samplers.Count);
                // Sampler slots follow the @param order of the texture parameters this shader
                // uses.
                for (int slot = 0; slot < shader.Samplers.Count; slot++)
                {
                    Param texture = shader.Samplers[slot];
                    writer.Write((byte)0);
                    writer.Write((byte)slot);
                    writer.Write((byte)slot);
                    // A texture with extra words gets a baked sampler state; without them the flag
                    // is false and no state follows.
                    writer.Write(texture.Args.Length > 0);
                    if (texture.Args.Length > 0)
                    {
                        // Only the first word can set the address mode. Anything else, such as
                        // "point" in "@param texture2D Tex point", gives -1, clamped to 0, which
                        // is wrap. The filter is point when "point" appears anywhere in the words,
                        // and linear otherwise.
                        byte address = (byte)Math.Max(0, Array.IndexOf(new[] { "wrap", "clamp", "mirror" }, texture.Args[0]));
                        writer.Write(new byte[] { address, address, address, 0, 0, 0, 0 });
                        writer.Write((byte)(texture.Args.Contains("point") ? 1 : 0));
                        writer.Write(4);
                        writer.Write(0);
                        writer.Write(0f);
                    }
                    writer.Write(texture.Name);
                    writer.Write((byte)parameters.IndexOf(texture));
                }
                // The buffer index is the shader's position in buffered, which skips shaders
                // without uniforms and so can differ from Index.
                if (shader.UniformSize > 0)
                {
                    writer.Write((byte)1);
                    writer.Write((byte)buffered.IndexOf(shader));
                }
                else
                    writer.Write((byte)0);
                // Attributes are in source order, each with its name, its m_usages index and the
                // semantic's trailing number (0 when there is none).
                writer.Write((byte)shader.Attributes.Count);
                foreach (object[] attribute in shader.Attributes)
                {
                    writer.Write((string)attribute[0]);
                    writer.Write((byte)(int)attribute[1]);
                    writer.Write((byte)(int)attribute[2]);
                    writer.Write((short)0);
                }
            }

            writer.Write(parameters.Count);
            foreach (Param p in parameters)
            {
                object[] t = m_types[p.Type];
                writer.Write((byte)(int)t[0]);
                writer.Write((byte)(int)t[1]);
                writer.Write(p.Name);
                writer.Write("");
                writer.Write(0);
                writer.Write((byte)(int)t[2]);
                writer.Write((byte)(int)t[3]);
                writer.Write(0);
                writer.Write(0);
                if (p.Type != "texture2D")
                {
                    // rows times columns floats are written: float3 gives 1 * 3 = 3 and float4x4
                    // gives 4 * 4 = 16. No values means all zeros; otherwise the count must match
                    // exactly. "true" and "false" become 1 and 0, and other words are parsed with
                    // the invariant culture so "0.5" reads the same in any locale. Textures write
                    // no values.
                    int count = (int)t[2] * (int)t[3];
                    if (p.Args.Length != 0 && p.Args.Length != count)
                        throw new Exception(p.Name + " needs " + count + " initial values");
                    for (int i = 0; i < count; i++)
                        writer.Write(p.Args.Length == 0 ? 0f : p.Args[i] == "true" ? 1f : p.Args[i] == "false" ? 0f : float.Parse(p.Args[i], System.Globalization.CultureInfo.InvariantCulture));
                }
            }

            writer.Write(techniques.Count);
            foreach (var technique in techniques)
            {
                writer.Write(technique.Key);
                writer.Write(0);
                writer.Write(technique.Value.Count);
                foreach (Pass pass in technique.Value)
                    WritePass(file, writer, pass, shaders);
            }
            writer.Flush();

            // The body must be finished first, because the MGFX header carries a hash over its
            // bytes.
            byte[] bodyBytes = body.ToArray();
            var mgfx = new MemoryStream();
            var mw = new BinaryWriter(mgfx);
            // The MGFX container is the signature, version 10, a profile byte, the body hash, the
            // body, and the signature again at the end.
            mw.Write(Encoding.ASCII.GetBytes("MGFX"));
            mw.Write((byte)10);
            mw.Write((byte)0);
            mw.Write(Hash(bodyBytes));
            mw.Write(bodyBytes);
            mw.Write(Encoding.ASCII.GetBytes("MGFX"));
            mw.Flush();
            byte[] mgfxBytes = mgfx.ToArray();

            var xnb = new MemoryStream();
            var xw = new BinaryWriter(xnb);
            // XNB header: the "XNBd" signature and platform, format version 5, flags 0
            // (uncompressed), and a size placeholder that is patched below once the length is
            // known.
            xw.Write(Encoding.ASCII.GetBytes("XNBd"));
            xw.Write((byte)5);
            xw.Write((byte)0);
            xw.Write(0);
            // One type reader, EffectReader, with reader version 0 and no shared resources. Then
            // comes the primary object with 1-based reader index 1, whose data is the MGFX length
            // and bytes.
            xw.Write7BitEncodedInt(1);
            xw.Write("Microsoft.Xna.Framework.Content.EffectReader, MonoGame.Framework, Version=3.8.1.303, Culture=neutral, PublicKeyToken=null");
            xw.Write(0);
            xw.Write7BitEncodedInt(0);
            xw.Write7BitEncodedInt(1);
            xw.Write(mgfxBytes.Length);
            xw.Write(mgfxBytes);
            xw.Flush();
            byte[] result = xnb.ToArray();
            // Bytes 0 to 3 are "XNBd" and bytes 4 and 5 are the version and flags, so the size int
            // sits at offset 6. It counts the whole file, header included.
            BitConverter.GetBytes(result.Length).CopyTo(result, 6);
            return result;
        }

        /// <summary>
        /// Prepends the version, the uniform array with a #define per parameter used, the samplers
        /// and the position fix-up to the author's GLSL, and rewrites the attribute semantics.
        /// </summary>
        static void MakeGlsl(string file, Shader shader, List<Param> parameters)
        {
            string source = shader.Source.ToString();
            string array = shader.Vertex ? "vs_uniforms_vec4" : "ps_uniforms_vec4";
            var defines = new StringBuilder();
            // Registers count from 0 in each shader, because the vertex and fragment stages each
            // have their own array.
            int register = 0;
            for (int i = 0; i < parameters.Count; i++)
            {
                Param p = parameters[i];
                // A parameter counts as used when its name appears as a whole word anywhere in the
                // section, comments included. Unused parameters take no register.
                if (!Regex.IsMatch(source, @"\b" + p.Name + @"\b"))
                    continue;
                object[] t = m_types[p.Type];
                if (p.Type == "texture2D")
                {
                    if (shader.Vertex)
                        throw Error(file, shader.Line, "textures work in fragment shaders only");
                    shader.Samplers.Add(p);
                    defines.Append("uniform sampler2D " + p.Name + ";\n");
                    continue;
                }
                // Example with float A, float4x4 M and float3 C all used: A becomes
                // vs_uniforms_vec4[0].x at offset 0, M becomes a mat4 of entries 1 to 4 at offset
                // 16, and C becomes [5].xyz at offset 80. That ends at register 6, giving a
                // UniformSize of 96.
                string value = array + "[" + register + "]";
                if (p.Type == "float4x4")
                    value = "mat4(" + string.Join(", ", Enumerable.Range(register, 4).Select(r => array + "[" + r + "]")) + ")";
                else if (p.Type == "bool")
                    value = "(" + value + ".x != 0.0)";
                else if (p.Type == "int")
                    value = "int(" + value + ".x)";
                else
                    value += (string)t[5];
                defines.Append("#define " + p.Name + " " + value + "\n");
                shader.Uniforms.Add(new[] { i, register * 16 });
                register += (int)t[4];
            }
            shader.UniformSize = register * 16;

            // In "attribute vec4 Tex : TEXCOORD1;", group 2 is Tex, group 3 is TEXCOORD (the lazy
            // letters leave the digits to group 4) and group 4 is 1. The line becomes "attribute
            // vec4 Tex;", which is valid GLSL, and the attribute is recorded as usage 2, index 1.
            // An unknown semantic is reported at the section's first line.
            source = Regex.Replace(source, @"^(\s*attribute\s+\w+\s+(\w+))\s*:\s*([A-Za-z]+?)(\d*)\s*;", m =>
            {
                int usage = Array.IndexOf(m_usages, m.Groups[3].Value.ToUpperInvariant());
                if (usage < 0)
                    throw Error(file, shader.Line, "unknown semantic " + m.Groups[3].Value);
                shader.Attributes.Add(new object[] { m.Groups[2].Value, usage, m.Groups[4].Length > 0 ? int.Parse(m.Groups[4].Value) : 0 });
                return m.Groups[1].Value + ";";
            }, RegexOptions.Multiline);

            // The array is declared before the #defines that index it, and the whole prelude comes
            // before the author's source that uses those names.
            var glsl = new StringBuilder("#version 110\n");
            if (register > 0)
                glsl.Append("uniform vec4 " + array + "[" + register + "];\n");
            glsl.Append(defines);
            if (shader.Vertex)
                glsl.Append("uniform vec4 posFixup;\n#define MG_POSFIXUP() gl_Position.y = gl_Position.y * posFixup.y; gl_Position.xy += posFixup.zw * gl_Position.ww; gl_Position.z = gl_Position.z * 2.0 - gl_Position.w\n");
            // Error lines then count in the .fx file.
            glsl.Append("#line " + (shader.Line - 1) + "\n").Append(source);
            shader.Glsl = glsl.ToString();
            Validate(file, shader);
        }

        static void Validate(string file, Shader shader)
        {
            if (!m_validate)
                return;
            // The .vert or .frag extension tells glslangValidator which stage to compile; the
            // process id keeps concurrent runs from sharing a file.
            string temp = Path.Combine(Path.GetTempPath(), "EffectBuilder" + Environment.ProcessId + (shader.Vertex ? ".vert" : ".frag"));
            File.WriteAllText(temp, shader.Glsl);
            try
            {
                var info = new ProcessStartInfo("glslangValidator", "\"" + temp + "\"") { RedirectStandardOutput = true, RedirectStandardError = true };
                using (Process process = Process.Start(info))
                {
                    string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                    process.WaitForExit();
                    // The temp path in the output is replaced by the .fx path, so messages
                    // numbered through #line point into the .fx file.
                    if (process.ExitCode != 0)
                        throw new Exception(file + ": error: GLSL of " + shader.Name + " does not compile:\n" + output.Replace(temp, file));
                }
            }
            catch (Win32Exception)
            {
                // Process.Start throws Win32Exception when the executable cannot be started. This
                // shader and every later one then go unvalidated.
                m_validate = false;
            }
            finally
            {
                // The temp file is deleted on success, on failure and when the validator is
                // missing.
                File.Delete(temp);
            }
        }

        static void WritePass(string file, BinaryWriter writer, Pass pass, List<Shader> shaders)
        {
            // Words[1] must name a vertex section and Words[2] a fragment section of this same
            // file; a name used by both kinds is resolved by kind.
            Shader vs = shaders.FirstOrDefault(s => s.Vertex && s.Name == pass.Words[1]);
            Shader ps = shaders.FirstOrDefault(s => !s.Vertex && s.Name == pass.Words[2]);
            if (vs == null || ps == null)
                throw Error(file, pass.Line, "no vertex shader " + pass.Words[1] + " or fragment shader " + pass.Words[2]);
            // The key ORs the two GLSL hashes. m_programs spans the whole run, so two different
            // shader pairs with equal keys are refused, while the same pair used again stores the
            // same text and passes.
            int key = Hash(Encoding.ASCII.GetBytes(vs.Glsl)) | Hash(Encoding.ASCII.GetBytes(ps.Glsl));
            string program = vs.Glsl + "\0" + ps.Glsl;
            string other;
            if (m_programs.TryGetValue(key, out other) && other != program)
                throw Error(file, pass.Line, "the shader pair's program key collides with another pair's: change a comment in one shader");
            m_programs[key] = program;

            // "blend=Additive" maps blend to Additive, and a word without '=' maps to an empty
            // string, which later fails as an unknown value. A state given twice makes
            // ToDictionary throw.
            var states = pass.Words.Skip(3).Select(s => s.Split('=')).ToDictionary(s => s[0], s => s.Length > 1 ? s[1] : "");
            writer.Write(pass.Words[0]);
            writer.Write(0);
            writer.Write(vs.Index);
            writer.Write(ps.Index);

            string blend;
            // Each state block starts with a presence flag. TryGetValue leaves blend null when the
            // state is absent, so nothing more is written for it.
            writer.Write(states.TryGetValue("blend", out blend));
            if (blend != null)
            {
                // Blend: One 0, Zero 1, SourceAlpha 4, InverseSourceAlpha 5.
                int[] modes;
                // modes holds the source, then the destination blend: AlphaBlend is One then
                // InverseSourceAlpha, and Additive is SourceAlpha then One.
                switch (blend)
                {
                    case "Opaque": modes = new[] { 0, 1 }; break;
                    case "AlphaBlend": modes = new[] { 0, 5 }; break;
                    case "Additive": modes = new[] { 4, 0 }; break;
                    case "NonPremultiplied": modes = new[] { 4, 5 }; break;
                    default: throw Error(file, pass.Line, "unknown blend " + blend);
                }
                writer.Write(new byte[] { 0, (byte)modes[1], (byte)modes[0], 255, 255, 255, 255, 0, (byte)modes[1], (byte)modes[0], 15, 15, 15, 15 });
                writer.Write(-1);
            }

            string depth;
            writer.Write(states.TryGetValue("depth", out depth));
            if (depth != null)
            {
                int index = Array.IndexOf(new[] { "Default", "DepthRead", "None" }, depth);
                if (index < 0)
                    throw Error(file, pass.Line, "unknown depth " + depth);
                // Stencil off, depth test LessEqual as in MonoGame's built-in states.
                writer.Write(new byte[] { 0, 0, 0, 0 });
                // The first flag is true for Default and DepthRead (index < 2); the second, at
                // index == 0, is true only for Default.
                writer.Write(index < 2);
                writer.Write((byte)3);
                writer.Write(index == 0);
                writer.Write(0);
                writer.Write(new byte[] { 0, 0, 0, 0 });
                writer.Write(int.MaxValue);
                writer.Write((byte)0);
                writer.Write(int.MaxValue);
                writer.Write(false);
            }

            string cull;
            writer.Write(states.TryGetValue("cull", out cull));
            if (cull != null)
            {
                int index = Array.IndexOf(new[] { "None", "CullClockwise", "CullCounterClockwise" }, cull);
                if (index < 0)
                    throw Error(file, pass.Line, "unknown cull " + cull);
                // The cull mode is written as its index in the listed order: None 0, CullClockwise
                // 1, CullCounterClockwise 2.
                writer.Write((byte)index);
                writer.Write(0f);
                writer.Write((byte)0);
                writer.Write(true);
                writer.Write(false);
                writer.Write(0f);
            }
        }

        /// <summary>
        /// MonoGame's Hash.ComputeHash (FNV-1a with a final mix).
        /// </summary>
        static int Hash(byte[] data)
        {
            // unchecked makes the multiplications and shifts wrap on overflow instead of throwing
            // in a checked build.
            unchecked
            {
                int hash = (int)2166136261;
                foreach (byte b in data)
                    hash = (hash ^ b) * 16777619;
                // hash is an int, so >> is an arithmetic shift that copies the sign bit. Changing
                // the type or the order of these steps would change every key.
                hash += hash << 13;
                hash ^= hash >> 7;
                hash += hash << 3;
                hash ^= hash >> 17;
                hash += hash << 5;
                return hash;
            }
        }
    }
}
