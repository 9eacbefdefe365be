// Stand-in for XNA Framework 3.1: the content reader. Plain text takes the place of the .xnb bytes.
//
// CONTENT FORMAT. ContentManager.Load<T>(asset) reads the file "<asset>.txt" under the program's output folder; the
// whole file is one object, as ReadObject<T>() reads it.
// - Tokens are separated by white space. A '#' outside quotes starts a comment up to the end of the line.
// - Numbers are in invariant culture (3, -2, 0.5, 1e-3); booleans are true or false; strings are in double quotes
//   (\" and \\ inside them are a quote and a backslash); an unquoted null is a null string.
// - An OBJECT (what ReadObject<T>() reads) is a type name, then its value; the type name null is a null object and
//   has no value. Type names are C# names without namespaces or spaces: int, float[], int[][], string, Texture2D,
//   BCMesh, List<byte>, Dictionary<string,string[]>. When the name is T itself, a generic T may be named without its
//   arguments (List, Dictionary, BCPair); otherwise the name must be a loaded type that T can hold.
// - A VALUE of a given type:
//   bool, byte, short, int, long, float, double, string: one token; an enum: its name (or number), one token.
//   Vector2, Vector3, Vector4: 2, 3, 4 numbers; Matrix: 16 numbers, M11 M12 M13 M14 M21 ... M44;
//   Color: R G B A, each 0..255.
//   an array or a List: a count, then the items; a Dictionary: a count, then key and value, key and value, ...
//   Texture2D: <width> <height>        TextureCube: <size>      SpriteFont: <lineSpacing> <glyphWidth>
//   SoundEffect: <seconds>              Song: <seconds>          VertexBuffer: <sizeInBytes>
//   IndexBuffer: <sixteenBits> <indexCount>    (the buffers are blank: the null device draws nothing)
//   VertexDeclaration: <count>, then per element <stream> <offset> <format> <method> <usage> <usageIndex>
//   a type that a ContentTypeReader<T> in a loaded assembly reads (the project's readers): what its Read reads.
//   any other class or struct: its public instance fields in declaration order, base class fields first.
//   Items, keys, values and fields are values (no type name), except where the declared type is object, an interface
//   or an abstract class: there each one is an object (type name, then value). A value of a reference type may be
//   null instead.
// Example, a Dictionary<string,int[]> with two entries:  Dictionary 2 "first" 2 10 20 "second" 0
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace Microsoft.Xna.Framework.Content
{
    public sealed class ContentReader : BinaryReader
    {
        private struct Token { public string Text; public bool Quoted; public int Line; }

        private static readonly Dictionary<Type, Func<ContentReader, object>> builtIn = new Dictionary<Type, Func<ContentReader, object>>
        {
            { typeof(bool), r => r.ReadBoolean() }, { typeof(byte), r => r.ReadByte() },
            { typeof(short), r => r.ReadInt16() }, { typeof(int), r => r.ReadInt32() },
            { typeof(long), r => r.ReadInt64() }, { typeof(float), r => r.ReadSingle() },
            { typeof(double), r => r.ReadDouble() }, { typeof(string), r => r.ReadString() },
            { typeof(Vector2), r => r.ReadVector2() }, { typeof(Vector3), r => r.ReadVector3() },
            { typeof(Vector4), r => r.ReadVector4() }, { typeof(Matrix), r => r.ReadMatrix() },
            { typeof(Color), r => new Color(r.ReadByte(), r.ReadByte(), r.ReadByte(), r.ReadByte()) },
            { typeof(Texture2D), r => new Texture2D(r.Device, r.ReadInt32(), r.ReadInt32()) },
            { typeof(TextureCube), r => new TextureCube(r.Device, r.ReadInt32()) },
            { typeof(SpriteFont), r => new SpriteFont(r.ReadInt32(), r.ReadSingle()) },
            { typeof(SoundEffect), r => new SoundEffect(TimeSpan.FromSeconds(r.ReadDouble())) { Name = r.AssetName } },
            { typeof(Song), r => new Song(TimeSpan.FromSeconds(r.ReadDouble())) { Name = r.AssetName } },
            { typeof(VertexBuffer), r => new VertexBuffer(r.Device, r.ReadInt32(), BufferUsage.None) },
            { typeof(IndexBuffer), r => new IndexBuffer(r.Device, r.ReadBoolean() ? typeof(short) : typeof(int), r.ReadInt32(), BufferUsage.None) },
            { typeof(VertexDeclaration), r => r.ReadVertexDeclaration() },
        };

        private static readonly Dictionary<string, Type> keywords = new Dictionary<string, Type>
        {
            { "bool", typeof(bool) }, { "byte", typeof(byte) }, { "short", typeof(short) }, { "int", typeof(int) },
            { "long", typeof(long) }, { "float", typeof(float) }, { "double", typeof(double) },
            { "string", typeof(string) }, { "object", typeof(object) },
        };

        private static readonly Dictionary<string, Type> foundTypes = new Dictionary<string, Type>();
        private static readonly Dictionary<Type, ContentTypeReader> readers = new Dictionary<Type, ContentTypeReader>();
        private static int scannedAssemblies;

        private readonly List<Token> tokens = new List<Token>();
        private int next;

        internal ContentReader(ContentManager contentManager, string assetName, string text) : base(Stream.Null)
        {
            ContentManager = contentManager;
            AssetName = assetName;
            Tokenize(text);
        }

        public ContentManager ContentManager { get; private set; }
        public string AssetName { get; private set; }

        private GraphicsDevice Device
        {
            get
            {
                IGraphicsDeviceService service = ContentManager.ServiceProvider.GetService(typeof(IGraphicsDeviceService)) as IGraphicsDeviceService;
                return service == null ? null : service.GraphicsDevice;
            }
        }

        public T ReadObject<T>() { return (T)ReadTyped(typeof(T)); }

        public override bool ReadBoolean()
        {
            Token token = Next();
            if (!token.Quoted && token.Text == "true") return true;
            if (!token.Quoted && token.Text == "false") return false;
            throw Error(token, "true or false");
        }

        public override byte ReadByte() { return checked((byte)Integer()); }
        public override short ReadInt16() { return checked((short)Integer()); }
        public override int ReadInt32() { return checked((int)Integer()); }
        public override long ReadInt64() { return Integer(); }
        public override float ReadSingle() { return (float)Number(); }
        public override double ReadDouble() { return Number(); }

        public override string ReadString()
        {
            Token token = Next();
            if (token.Quoted) return token.Text;
            if (token.Text == "null") return null;
            throw Error(token, "a string in double quotes");
        }

        public Vector2 ReadVector2() { return new Vector2(ReadSingle(), ReadSingle()); }
        public Vector3 ReadVector3() { return new Vector3(ReadSingle(), ReadSingle(), ReadSingle()); }
        public Vector4 ReadVector4() { return new Vector4(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle()); }

        public Matrix ReadMatrix()
        {
            return new Matrix(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle(),
                ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle());
        }

        /// <summary>The whole file: one object, with nothing after it.</summary>
        internal object ReadAsset<T>()
        {
            object asset = ReadTyped(typeof(T));
            if (next < tokens.Count) throw Error(tokens[next], "the end of the file");
            return asset;
        }

        private object ReadVertexDeclaration()
        {
            VertexElement[] elements = new VertexElement[ReadInt32()];
            for (int i = 0; i < elements.Length; i++)
                elements[i] = new VertexElement(ReadInt16(), ReadInt16(), (VertexElementFormat)ReadEnum(typeof(VertexElementFormat)),
                    (VertexElementMethod)ReadEnum(typeof(VertexElementMethod)), (VertexElementUsage)ReadEnum(typeof(VertexElementUsage)), ReadByte());
            return new VertexDeclaration(Device, elements);
        }

        // An object: a type name (or null), then the value.
        private object ReadTyped(Type declared)
        {
            Token token = Next();
            if (!token.Quoted && token.Text == "null") return null;
            Type type = declared;
            if (token.Quoted || (token.Text != TypeName(declared) && token.Text != GenericName(declared)))
            {
                type = token.Quoted ? null : FindType(token.Text, declared);
                if (type == null || !declared.IsAssignableFrom(type)) throw Error(token, "a type name for " + TypeName(declared));
            }
            return ReadData(type);
        }

        // A value of a declared type: null, an object where the type is open (object, interface, abstract), else data.
        private object ReadValue(Type type)
        {
            if (!type.IsValueType && next < tokens.Count && !tokens[next].Quoted && tokens[next].Text == "null")
            {
                next++;
                return null;
            }
            if (type == typeof(object) || type.IsInterface || type.IsAbstract) return ReadTyped(type);
            return ReadData(type);
        }

        private object ReadData(Type type)
        {
            Func<ContentReader, object> read;
            if (builtIn.TryGetValue(type, out read)) return read(this);
            if (type.IsEnum) return ReadEnum(type);
            ContentTypeReader reader = FindReader(type);
            if (reader != null) return reader.Read(this, null);
            if (type.IsArray)
            {
                Array array = Array.CreateInstance(type.GetElementType(), Count());
                for (int i = 0; i < array.Length; i++) array.SetValue(ReadValue(type.GetElementType()), i);
                return array;
            }
            Type definition = type.IsGenericType ? type.GetGenericTypeDefinition() : null;
            if (definition == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                for (int i = Count(); i > 0; i--) list.Add(ReadValue(type.GetGenericArguments()[0]));
                return list;
            }
            if (definition == typeof(Dictionary<,>))
            {
                IDictionary dictionary = (IDictionary)Activator.CreateInstance(type);
                Type[] arguments = type.GetGenericArguments();
                for (int i = Count(); i > 0; i--)
                {
                    object key = ReadValue(arguments[0]);
                    dictionary.Add(key, ReadValue(arguments[1]));
                }
                return dictionary;
            }
            if (type.IsAbstract || type.IsInterface || type == typeof(object) || type.IsPointer)
                throw new ContentLoadException(AssetName + ": cannot read a value of " + TypeName(type));
            // XNA 3.1's automatic serialization: public instance fields in order, base class first.
            object value = Activator.CreateInstance(type, true);
            foreach (FieldInfo field in Fields(type)) field.SetValue(value, ReadValue(field.FieldType));
            return value;
        }

        private static IEnumerable<FieldInfo> Fields(Type type)
        {
            if (type.BaseType != null && type.BaseType != typeof(object) && type.BaseType != typeof(ValueType))
                foreach (FieldInfo field in Fields(type.BaseType)) yield return field;
            foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                yield return field;
        }

        private object ReadEnum(Type type)
        {
            Token token = Next();
            try { return Enum.Parse(type, token.Text); }
            catch (ArgumentException) { throw Error(token, "a name of " + type.Name); }
        }

        private int Count()
        {
            int count = ReadInt32();
            if (count < 0) throw Error(tokens[next - 1], "a count");
            return count;
        }

        private long Integer()
        {
            Token token = Next();
            long value;
            if (token.Quoted || !long.TryParse(token.Text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
                throw Error(token, "a whole number");
            return value;
        }

        private double Number()
        {
            Token token = Next();
            double value;
            if (token.Quoted || !double.TryParse(token.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                throw Error(token, "a number");
            return value;
        }

        private Token Next()
        {
            if (next >= tokens.Count) throw new ContentLoadException(AssetName + ": the file ends too early.");
            return tokens[next++];
        }

        private ContentLoadException Error(Token token, string expected)
        {
            return new ContentLoadException(AssetName + ".txt line " + token.Line + ": expected " + expected + ", found " +
                (token.Quoted ? "\"" + token.Text + "\"" : token.Text) + ".");
        }

        private void Tokenize(string text)
        {
            int line = 1;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\n') line++;
                if (char.IsWhiteSpace(c)) continue;
                if (c == '#')
                {
                    while (i + 1 < text.Length && text[i + 1] != '\n') i++;
                    continue;
                }
                StringBuilder builder = new StringBuilder();
                Token token = new Token { Line = line, Quoted = c == '"' };
                if (token.Quoted)
                {
                    for (i++; i < text.Length && text[i] != '"'; i++)
                    {
                        if (text[i] == '\\' && i + 1 < text.Length) i++;
                        if (text[i] == '\n') line++;
                        builder.Append(text[i]);
                    }
                    if (i >= text.Length) throw new ContentLoadException(AssetName + ".txt line " + token.Line + ": the string has no closing quote.");
                }
                else
                {
                    for (; i < text.Length && !char.IsWhiteSpace(text[i]); i++) builder.Append(text[i]);
                    i--;
                }
                token.Text = builder.ToString();
                tokens.Add(token);
            }
        }

        // C# names without namespaces: int, float[], Dictionary<string,string[]>.
        private static string TypeName(Type type)
        {
            foreach (KeyValuePair<string, Type> keyword in keywords)
                if (keyword.Value == type) return keyword.Key;
            if (type.IsArray) return TypeName(type.GetElementType()) + "[]";
            if (!type.IsGenericType) return type.Name;
            return GenericName(type) + "<" + string.Join(",", Array.ConvertAll(type.GetGenericArguments(), TypeName)) + ">";
        }

        private static string GenericName(Type type)
        {
            return type.IsGenericType ? type.Name.Substring(0, type.Name.IndexOf('`')) : null;
        }

        private static Type FindType(string name, Type declared)
        {
            Type found;
            if (keywords.TryGetValue(name, out found)) return found;
            if (name.EndsWith("[]"))
            {
                found = FindType(name.Substring(0, name.Length - 2), typeof(object));
                return found == null ? null : found.MakeArrayType();
            }
            int open = name.IndexOf('<');
            if (open < 0) return Lookup(name, declared);
            if (!name.EndsWith(">")) return null;
            List<string> arguments = new List<string>();
            int depth = 0, start = open + 1;
            for (int i = start; i < name.Length - 1; i++)
            {
                if (name[i] == '<') depth++;
                else if (name[i] == '>') depth--;
                else if (name[i] == ',' && depth == 0) { arguments.Add(name.Substring(start, i - start)); start = i + 1; }
            }
            arguments.Add(name.Substring(start, name.Length - 1 - start));
            Type definition = Lookup(name.Substring(0, open) + "`" + arguments.Count, typeof(object));
            Type[] types = arguments.ConvertAll(argument => FindType(argument, typeof(object))).ToArray();
            return definition == null || Array.IndexOf(types, null) >= 0 ? null : definition.MakeGenericType(types);
        }

        // Searches this stand-in, then the assemblies built on it (the project), then the .NET core library.
        private static Type Lookup(string name, Type declared)
        {
            Type found;
            lock (foundTypes)
                if (foundTypes.TryGetValue(name + " " + declared.FullName, out found)) return found;
            List<Assembly> assemblies = ProjectAssemblies();
            assemblies.Add(typeof(object).Assembly);
            foreach (Assembly assembly in assemblies)
                foreach (Type type in Types(assembly))
                    if ((type.Name == name || type.FullName == name) && declared.IsAssignableFrom(type))
                    {
                        lock (foundTypes) foundTypes[name + " " + declared.FullName] = type;
                        return type;
                    }
            return null;
        }

        private static List<Assembly> ProjectAssemblies()
        {
            Assembly self = typeof(ContentReader).Assembly;
            List<Assembly> assemblies = new List<Assembly> { self };
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                if (Array.Exists(assembly.GetReferencedAssemblies(), reference => reference.Name == self.GetName().Name))
                    assemblies.Add(assembly);
            return assemblies;
        }

        private static Type[] Types(Assembly assembly)
        {
            try { return assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return Array.FindAll(e.Types, type => type != null); }
        }

        // The project's ContentTypeReader<T> classes, found by reflection and matched by their target type T.
        private static ContentTypeReader FindReader(Type type)
        {
            lock (readers)
            {
                int count = AppDomain.CurrentDomain.GetAssemblies().Length;
                if (count != scannedAssemblies)
                {
                    scannedAssemblies = count;
                    foreach (Assembly assembly in ProjectAssemblies())
                        foreach (Type candidate in Types(assembly))
                            if (typeof(ContentTypeReader).IsAssignableFrom(candidate) && !candidate.IsAbstract && !candidate.ContainsGenericParameters
                                && candidate.GetConstructor(Type.EmptyTypes) != null)
                            {
                                ContentTypeReader reader = (ContentTypeReader)Activator.CreateInstance(candidate);
                                if (!readers.ContainsKey(reader.TargetType)) readers.Add(reader.TargetType, reader);
                            }
                }
                ContentTypeReader found;
                return readers.TryGetValue(type, out found) ? found : null;
            }
        }
    }
}
