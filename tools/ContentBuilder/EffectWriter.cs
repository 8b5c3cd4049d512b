using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace ContentBuilder
{
    /// <summary>
    /// Packs a GLSL vertex/fragment pair into an MGFX v10 (OpenGL) effect inside an .xnb (see shared/xnb-formats.md §3-4).
    /// The GLSL is written in GLSL 1.10 with plain declarations: `uniform float|vec2|vec3|vec4|mat4 Name[n];` become effect
    /// parameters packed into one vec4 array per stage, `uniform sampler2D Name;` a Texture2D parameter (texture slots in
    /// declaration order), `attribute vec4 Position|Color|TextureCoordinate[index];` the vertex elements of that usage.
    /// `posFixup` is left to MonoGame, which sets it. Matrices are the XNA matrix as is: transform with `p * World`.
    /// </summary>
    internal static class EffectWriter
    {
        private static readonly Regex UniformRegex =
            new Regex(@"uniform\s+(\w+)\s+(\w+)\s*(?:\[\s*(\d+)\s*\])?\s*;");
        private static readonly Regex AttributeRegex = new Regex(@"attribute\s+vec4\s+(\w+?)(\d*)\s*;");
        private static readonly string[] Usages =
        {
            "Position", "Color", "TextureCoordinate", "Normal", "Binormal", "Tangent", "BlendIndices", "BlendWeight",
            "Depth", "Fog", "PointSize", "Sample", "TessellateFactor"
        };

        private sealed class Param
        {
            public string Type = "";
            public string Name = "";
            public int Count; // array length, 0 = not an array
            public int Register; // first vec4 register in its stage's buffer
        }

        private sealed class Stage
        {
            public bool Vertex;
            public string Source = "";
            public string Buffer = "";
            public int Registers;
            public List<Param> Constants = new List<Param>();
            public List<Param> Samplers = new List<Param>();
        }

        public static void Write(string vertexGlslPath, string fragmentGlslPath, string outputXnbPath)
        {
            var stages = new[]
            {
                Parse(File.ReadAllText(vertexGlslPath), true),
                Parse(File.ReadAllText(fragmentGlslPath), false)
            };
            var parameters = new List<Param>();
            foreach (var p in stages.SelectMany(s => s.Constants).Concat(stages.SelectMany(s => s.Samplers)))
            {
                var known = parameters.Find(k => k.Name == p.Name);
                if (known == null)
                {
                    parameters.Add(p);
                }
                else if (known.Type != p.Type || known.Count != p.Count)
                {
                    throw new InvalidDataException($"{p.Name} is declared with two types in {fragmentGlslPath}");
                }
            }
            int IndexOf(Param p) => parameters.FindIndex(k => k.Name == p.Name);

            var body = new MemoryStream();
            var w = new BinaryWriter(body);
            var buffers = stages.Where(s => s.Registers > 0).ToList();
            w.Write(buffers.Count);
            foreach (var stage in buffers)
            {
                w.Write(stage.Buffer);
                w.Write((short)(stage.Registers * 16));
                w.Write(stage.Constants.Count);
                foreach (var p in stage.Constants)
                {
                    w.Write(IndexOf(p));
                    w.Write((ushort)(p.Register * 16));
                }
            }

            w.Write(stages.Length);
            foreach (var stage in stages)
            {
                w.Write(stage.Vertex);
                var source = stage.Source;
                if (source.Any(c => c > 127))
                {
                    throw new InvalidDataException($"GLSL must be ASCII: {fragmentGlslPath}");
                }
                w.Write(source.Length);
                w.Write(Encoding.ASCII.GetBytes(source));
                w.Write((byte)stage.Samplers.Count);
                for (var i = 0; i < stage.Samplers.Count; i++)
                {
                    w.Write((byte)0); // SamplerType 2D
                    w.Write((byte)i); // texture slot
                    w.Write((byte)i); // sampler slot
                    w.Write(false); // no embedded sampler state: the device's SamplerStates[i] apply
                    w.Write(stage.Samplers[i].Name);
                    w.Write((byte)IndexOf(stage.Samplers[i]));
                }
                w.Write((byte)(stage.Registers > 0 ? 1 : 0));
                if (stage.Registers > 0)
                {
                    w.Write((byte)buffers.IndexOf(stage));
                }
                var attributes = AttributeRegex.Matches(stage.Vertex ? source : "");
                w.Write((byte)attributes.Count);
                foreach (Match a in attributes)
                {
                    var usage = Array.IndexOf(Usages, a.Groups[1].Value);
                    if (usage < 0)
                    {
                        throw new InvalidDataException($"attribute {a.Value} is not named after a VertexElementUsage");
                    }
                    w.Write(a.Groups[1].Value + a.Groups[2].Value);
                    w.Write((byte)usage);
                    w.Write((byte)(a.Groups[2].Length > 0 ? int.Parse(a.Groups[2].Value) : 0));
                    w.Write((short)0);
                }
            }

            w.Write(parameters.Count);
            foreach (var p in parameters)
            {
                WriteParameter(w, p, p.Name, p.Count);
            }

            w.Write(1); // techniques
            w.Write("Default");
            w.Write(0); // annotations
            w.Write(1); // passes
            w.Write("P0");
            w.Write(0); // annotations
            w.Write(0); // vertex shader index
            w.Write(1); // fragment shader index
            w.Write(false); // blend state
            w.Write(false); // depth-stencil state
            w.Write(false); // rasterizer state
            w.Flush();

            // FNV-style hash as mgfxc computes it, over the body and the output name so that every effect has its own key
            var hash = unchecked((int)2166136261);
            foreach (var b in body.ToArray().Concat(Encoding.UTF8.GetBytes(Path.GetFileNameWithoutExtension(outputXnbPath))))
            {
                hash = unchecked((hash ^ b) * 16777619);
            }
            unchecked
            {
                hash += hash << 13;
                hash ^= hash >> 7;
                hash += hash << 3;
                hash ^= hash >> 17;
                hash += hash << 5;
            }

            var mgfx = new MemoryStream();
            var m = new BinaryWriter(mgfx);
            m.Write(Encoding.ASCII.GetBytes("MGFX"));
            m.Write((byte)10);
            m.Write((byte)0); // OpenGL profile
            m.Write(hash);
            m.Write(body.ToArray());
            m.Write(Encoding.ASCII.GetBytes("MGFX"));
            m.Flush();

            var xnb = new MemoryStream();
            var x = new BinaryWriter(xnb);
            x.Write(Encoding.ASCII.GetBytes("XNBd"));
            x.Write((byte)5); // version
            x.Write((byte)0); // uncompressed
            x.Write(0); // file size, patched below
            x.Write7BitEncodedInt(1);
            x.Write("Microsoft.Xna.Framework.Content.EffectReader, MonoGame.Framework");
            x.Write(0); // reader version
            x.Write7BitEncodedInt(0); // shared resources
            x.Write7BitEncodedInt(1); // primary object: reader 0
            x.Write((int)mgfx.Length);
            x.Write(mgfx.ToArray());
            x.Seek(6, SeekOrigin.Begin);
            x.Write((int)xnb.Length);
            x.Flush();
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(outputXnbPath))!);
            File.WriteAllBytes(outputXnbPath, xnb.ToArray());
        }

        /// <summary>Reads the stage's uniforms and rewrites its source to read the constants from one vec4 array.</summary>
        private static Stage Parse(string source, bool vertex)
        {
            var stage = new Stage { Vertex = vertex, Buffer = vertex ? "vs_uniforms_vec4" : "ps_uniforms_vec4" };
            foreach (Match u in UniformRegex.Matches(source))
            {
                var p = new Param
                {
                    Type = u.Groups[1].Value,
                    Name = u.Groups[2].Value,
                    Count = u.Groups[3].Success ? int.Parse(u.Groups[3].Value) : 0
                };
                if (p.Name == "posFixup")
                {
                    continue;
                }
                if (p.Type == "sampler2D")
                {
                    stage.Samplers.Add(p);
                    continue;
                }
                if (RegistersOf(p.Type) == 0)
                {
                    throw new InvalidDataException($"uniform type {p.Type} of {p.Name} is not supported");
                }
                p.Register = stage.Registers;
                stage.Registers += RegistersOf(p.Type) * Math.Max(p.Count, 1);
                // the first declaration marks where the stage's vec4 array is declared
                source = source.Replace(u.Value, stage.Constants.Count == 0 ? "\u0001" : "");
                stage.Constants.Add(p);
            }
            foreach (var p in stage.Constants)
            {
                source = p.Count == 0
                    ? Regex.Replace(source, $@"\b{p.Name}\b", Access(stage.Buffer, p.Type, p.Register.ToString()))
                    : ReplaceIndexed(source, p, stage.Buffer);
            }
            stage.Source = source.Replace("\u0001", $"uniform vec4 {stage.Buffer}[{stage.Registers}];");
            return stage;
        }

        /// <summary>Rewrites every `Name[index]` of an array parameter, matching the brackets of the index.</summary>
        private static string ReplaceIndexed(string source, Param p, string buffer)
        {
            var regex = new Regex($@"\b{p.Name}\s*\[");
            for (var m = regex.Match(source); m.Success; m = regex.Match(source))
            {
                var end = m.Index + m.Length;
                for (var depth = 1; depth > 0; end++)
                {
                    depth += source[end] == '[' ? 1 : source[end] == ']' ? -1 : 0;
                }
                var index = source.Substring(m.Index + m.Length, end - 1 - m.Index - m.Length);
                var register = $"{p.Register} + {RegistersOf(p.Type)} * ({index})";
                source = source.Substring(0, m.Index) + Access(buffer, p.Type, register) + source.Substring(end);
            }
            return source;
        }

        private static string Access(string buffer, string type, string register)
        {
            switch (type)
            {
                case "float": return $"{buffer}[{register}].x";
                case "vec2": return $"{buffer}[{register}].xy";
                case "vec3": return $"{buffer}[{register}].xyz";
                case "vec4": return $"{buffer}[{register}]";
                default:
                    return $"mat4({buffer}[{register}], {buffer}[{register} + 1], {buffer}[{register} + 2], {buffer}[{register} + 3])";
            }
        }

        private static int RegistersOf(string type)
        {
            return type switch
            {
                "float" or "vec2" or "vec3" or "vec4" => 1,
                "mat4" => 4,
                _ => 0
            };
        }

        private static void WriteParameter(BinaryWriter w, Param p, string name, int elements)
        {
            // EffectParameterClass Scalar 0, Vector 1, Matrix 2, Object 3; EffectParameterType Single 3, Texture2D 7
            var (parameterClass, type, rows, columns) = p.Type switch
            {
                "float" => (0, 3, 1, 1),
                "vec2" => (1, 3, 1, 2),
                "vec3" => (1, 3, 1, 3),
                "vec4" => (1, 3, 1, 4),
                "mat4" => (2, 3, 4, 4),
                _ => (3, 7, 0, 0)
            };
            w.Write((byte)parameterClass);
            w.Write((byte)type);
            w.Write(name);
            w.Write(""); // semantic
            w.Write(0); // annotations
            w.Write((byte)rows);
            w.Write((byte)columns);
            w.Write(elements);
            for (var i = 0; i < elements; i++)
            {
                WriteParameter(w, p, "", 0);
            }
            w.Write(0); // struct members
            if (elements == 0 && type == 3)
            {
                for (var i = 0; i < rows * columns; i++)
                {
                    w.Write(0f);
                }
            }
        }
    }
}
