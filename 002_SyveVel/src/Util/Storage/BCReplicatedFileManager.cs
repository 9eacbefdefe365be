/*
 * Saves data as numbered copies in a storage container and loads the newest intact one. save names
 * each file fileName plus the next version number plus the extension, and writes safeMark before
 * and after the data. load sorts matching files newest first and treats a file as intact when both
 * ends carry the mark. It returns the newest intact file's data with the marks stripped and keeps
 * one more intact file as a spare. Every damaged file and every file past the spare is deleted.
 * Names whose text between fileName and the extension is not a number are ignored throughout.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Storage;
using System.IO;

namespace SyveVel.Util.Storage
{
    public class BCReplicatedFileManager{

        private static byte[]safeMark= {64,58,67,43,85,19,97,56,32,48,75,19,76,53,42,1,75,15,78,53,69,75,12,69,85,36,9,87,45,2,1,6,9,8,7,55,8,7,
                                       5,33,11,77,88,99,6,1};
        /// <summary>
        /// Number of intact files that load keeps, including the one it returns.
        /// </summary>
        private const int FILES_TO_SPARE = 2;

        /// <summary>
        /// Returns a new stream holding mark, data, mark. The result is left positioned at its end,
        /// which works with copy because copy rewinds.
        /// </summary>
        private static MemoryStream addSafeMark(MemoryStream source){
            source.Seek(0, SeekOrigin.Begin);
            MemoryStream returnValue = new MemoryStream();
            returnValue.Write(safeMark, 0, safeMark.Length);
            copy(source, returnValue);
            returnValue.Write(safeMark, 0, safeMark.Length);
            return returnValue;
        }

        /// <summary>
        /// Strips both marks using 128-byte chunks with one chunk of lookahead. The leading mark is
        /// read into buffer1 only to skip it. While the next chunk holds more bytes than the mark,
        /// the whole current chunk is payload. Otherwise the trailing mark covers the end of the
        /// current chunk plus the whole next one, so only read − (mark length − nextRead) bytes are
        /// kept. With the 46-byte mark and 200 payload bytes, 246 bytes follow the leading mark:
        /// 128 are written, then 118 − 46 = 72, for 200 in total.
        /// </summary>
        private static MemoryStream removeSafeMark(MemoryStream source){
            source.Seek(0, SeekOrigin.Begin);
            byte[] buffer1 = new byte[128];
            byte[] buffer2 = new byte[128];
            source.Read(buffer1, 0, safeMark.Length);

            MemoryStream memoryStreamAux = new MemoryStream();
            //parceamos el archivo
            int read = source.Read(buffer1, 0, buffer1.Length);
            int nextRead = source.Read(buffer2, 0, buffer1.Length);
            while (read > 0){
                if (nextRead > safeMark.Length){
                    //pasa al archivo final todo el buffer1
                    memoryStreamAux.Write(buffer1, 0, buffer1.Length);
                    //copiamos el buffer2 al buffer1 para mas eficiencia
                    byte[] temp = buffer1;
                    buffer1 = buffer2;
                    read = nextRead;
                    buffer2 = temp;
                    //leemos en el buffer 2
                    nextRead = source.Read(buffer2, 0, buffer1.Length);
                }
                else{
                    //pasa lo que hay en el buffer 1 siempre que no sea parte de la firma
                    memoryStreamAux.Write(buffer1, 0, read - (safeMark.Length - nextRead));
                    read = 0;
                }
            }
            return memoryStreamAux;
        }

        /// <summary>
        /// Compares the first and last mark-length bytes of the stream with safeMark; the bytes in
        /// between are not checked.
        /// </summary>
        private static bool isFileOk(Stream source){
            source.Seek(0, SeekOrigin.Begin);
            byte[] buffer1 = new byte[safeMark.Length];
            source.Read(buffer1, 0, buffer1.Length);
            if (!markOk(buffer1)) return false;
            source.Seek(source.Length - safeMark.Length, SeekOrigin.Begin);
            source.Read(buffer1, 0, buffer1.Length);
            if (!markOk(buffer1)) return false;
            return true;
        }

        private static bool markOk(byte[] mark){
            for (int i = 0; i < mark.Length; i++){
                if (mark[i] != safeMark[i]) return false;
            }
            return true;
        }



        /// <summary>
        /// Finds the highest number among files whose name starts with fileName. With save3.dat and
        /// save12.dat present it returns 12, and a file like saveslot.dat is skipped because its
        /// remainder does not parse. Returns 0 when there are no such files or the directory is
        /// missing.
        /// </summary>
        private static void getLastVersion(StorageContainer container, string fileName, string fileExtension, out long lastVersion){
            lastVersion = 0;
            DirectoryInfo directoryInfo = new DirectoryInfo(container.Path);
            if (directoryInfo.Exists){
                FileInfo[] files = directoryInfo.GetFiles();
                long version;
                foreach (FileInfo file in files){
                    if (file.Name.StartsWith(fileName)){
                        try{
                            version = long.Parse(file.Name.Replace(file.Extension, "").Replace(fileName, ""));
                            if (version > lastVersion){
                                lastVersion = version;
                            }
                        }
                        catch{ }
                    }
                }
            }
        }

        /// <summary>
        /// Rewinds the source and copies all of it from the start, so callers need not seek first.
        /// </summary>
        private static void copy(Stream source, Stream destination){
            source.Seek(0, SeekOrigin.Begin);
            byte[] buffer = new byte[128];
            int read = source.Read(buffer, 0, buffer.Length);
            while (read > 0){
                destination.Write(buffer, 0, read);
                read = source.Read(buffer, 0, buffer.Length);
            }
        }


        public static void save(StorageDevice storageDevice, string titleName, string fileName, string fileExtension, MemoryStream fileData){
            fileData.Seek(0, SeekOrigin.Begin);

            StorageContainer container = storageDevice.OpenContainer(titleName);
            long version;
            getLastVersion(container, fileName, fileExtension, out version);
            // The new file gets a number one above the highest existing one, so earlier versions
            // stay on disk until load prunes them.
            version++;
            string fileFullName = Path.Combine(container.Path, fileName + version + "." + fileExtension);

            //volcamos a disco nuestro archivo, con una marca de seguridad al principio y al final
            Stream fileStream = File.Open(fileFullName, FileMode.Create);
            fileData.Seek(0, SeekOrigin.Begin);
            copy(addSafeMark(fileData), fileStream);
            fileStream.Close();
            container.Dispose();
        }


        //nombre completo incluyendo extensi;n
        private static bool isFileOk(StorageContainer container, string fullFileName){
            // Any exception while opening or checking the file counts as not intact.
            try{
                string path = Path.Combine(container.Path, fullFileName);
                FileStream fileSource = File.Open(path, FileMode.Open);
                bool returnValue = isFileOk(fileSource);
                fileSource.Close();
                return returnValue;
            }
            catch{
                return false;
            }
        }
            

        public static MemoryStream load(StorageDevice storageDevice, string titleName, string fileName, string fileExtension){
            MemoryStream memoryStreamAux = null;
            StorageContainer container = storageDevice.OpenContainer(titleName);
            DirectoryInfo directoryInfo = new DirectoryInfo(container.Path);
            if (directoryInfo.Exists){
                BCPooledLinkedList<FileInfo> fileList = new BCPooledLinkedList<FileInfo>();
                FileInfo[] files = directoryInfo.GetFiles();
                foreach (FileInfo file in files){
                    if (file.Extension == "." + fileExtension) addOrdered(file, fileName, fileList);
                }
                // farewell counts down the intact files still to keep, and the first intact file
                // found, while farewell still equals FILES_TO_SPARE, is the one loaded. With
                // versions 5, 4, 3 and 2 where 4 is damaged: 5 is loaded, 4 is deleted, 3 is kept
                // and 2 is deleted.
                int farewell = FILES_TO_SPARE;
                while (fileList.Count() > 0){
                    LinkedListNode<FileInfo> next = fileList.First();
                    if (farewell > 0){
                        if (isFileOk(container, next.Value.Name)){
                            if (farewell == FILES_TO_SPARE){
                                memoryStreamAux = new MemoryStream();
                                FileStream fileStream = new FileStream(next.Value.FullName, FileMode.Open);
                                copy(fileStream, memoryStreamAux);
                                fileStream.Close();
                                // Replaces the raw copy with the unmarked data and rewinds it for
                                // the caller.
                                memoryStreamAux = removeSafeMark(memoryStreamAux);
                                memoryStreamAux.Seek(0, SeekOrigin.Begin);
                            }
                            farewell--;
                        }
                        else{
                            try{
                                next.Value.Delete();
                            }
                            catch{ }
                        }
                    }
                    else{
                        try{
                            next.Value.Delete();
                        }
                        catch{ }
                    }
                    fileList.Remove(next);
                }
            }
            container.Dispose();
            // Null when the directory is missing or no file passes the check.
            return memoryStreamAux;
        }

        /// <summary>
        /// Inserts so the list stays in descending version order: before the first entry with a
        /// lower number, or at the end. Names that do not start with fileName, or whose remainder
        /// does not parse, are left out, which also keeps the parse inside the loop from failing.
        /// </summary>
        private static void addOrdered(FileInfo file, string fileName, BCPooledLinkedList<FileInfo> list) {
            if (!file.Name.StartsWith(fileName)) return;
            long version = 0;
            try{
                version = long.Parse(file.Name.Replace(file.Extension, "").Replace(fileName, ""));
            }
            catch{
                return;
            }
            LinkedListNode<FileInfo> current = list.First();
            for (; current != null; current = current.Next){
                long version2 = long.Parse(current.Value.Name.Replace(current.Value.Extension, "").Replace(fileName, ""));
                if (version2 < version) break;
            }
            if (current != null) list.AddBefore(current, file);
            else list.AddLast(file);
        }


    }
}
