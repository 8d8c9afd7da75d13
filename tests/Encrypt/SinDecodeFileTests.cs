/*
 * Tests SinDecodeFile on files in a temporary folder per test. It covers a round trip and each
 * error code. It also covers the admin path that hands out the stored password and the
 * command-line front end in DecodeTest.Main. Plain writes the same 200000 pseudo-random bytes each
 * time, from seed 7, so decrypted output can be compared with its input.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DaldaVex.Common;
using Xunit;

namespace Tests.Encrypt
{
    public class SinDecodeFileTests : IDisposable
    {
        private readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "enc-" + Db.Unique())).FullName;
        private string F(string name) => Path.Combine(dir, name);
        public void Dispose() => Directory.Delete(dir, true);

        private byte[] Plain()
        {
            var data = new byte[200000];
            new Random(7).NextBytes(data);
            File.WriteAllBytes(F("a.doc"), data);
            return data;
        }

        [Fact]
        public void RoundTripGivesTheSameBytesWithProgressToTheEnd()
        {
            byte[] data = Plain();
            var steps = new List<int>();
            // CallBack receives each progress value; the list must end at 100 and stay within
            // 0..100.
            var codec = new SinDecodeFile { CallBack = steps.Add };
            // 0 means success; the password mixes Chinese and Latin characters.
            Assert.Equal(0, codec.Encrypt(F("a.doc"), F("a.doc.PED"), "密码pw"));
            Assert.True(codec.IsEncryptFile(F("a.doc.PED")));
            Assert.NotEqual(data, File.ReadAllBytes(F("a.doc.PED")));
            Assert.Equal(0, codec.Decrypt(F("a.doc.PED"), F("b.doc"), "密码pw"));
            Assert.Equal(data, File.ReadAllBytes(F("b.doc")));
            Assert.Equal(100, steps[steps.Count - 1]);
            Assert.All(steps, s => Assert.InRange(s, 0, 100));
        }

        [Fact]
        public void ErrorCodes()
        {
            Plain();
            var codec = new SinDecodeFile();
            Assert.Equal(SinDecodeFile.ErrSource, codec.Encrypt(F("missing"), F("x.PED"), "p"));
            Assert.Equal(0, codec.Encrypt(F("a.doc"), F("a.doc.PED"), "right"));
            // A wrong password gives ErrPassword and leaves no output file.
            Assert.Equal(SinDecodeFile.ErrPassword, codec.Decrypt(F("a.doc.PED"), F("b.doc"), "wrong"));
            Assert.False(File.Exists(F("b.doc")));
            // A plain file is not recognised as encrypted, and decrypting it gives
            // ErrNotEncrypted.
            Assert.False(codec.IsEncryptFile(F("a.doc")));
            Assert.Equal(SinDecodeFile.ErrNotEncrypted, codec.Decrypt(F("a.doc"), F("b.doc"), "right"));
            // A destination in a missing folder gives ErrDest in both directions.
            Assert.Equal(SinDecodeFile.ErrDest, codec.Encrypt(F("a.doc"), F("no/such/dir.PED"), "p"));
            Assert.Equal(SinDecodeFile.ErrDest, codec.Decrypt(F("a.doc.PED"), F("no/such/b.doc"), "right"));
            // The file holds a ten-character marker and two more bytes. Decrypting it gives
            // ErrData, not ErrNotEncrypted.
            File.WriteAllBytes(F("cut.PED"), new byte[] { (byte)'S', (byte)'I', (byte)'N', (byte)'D', (byte)'E', (byte)'C', (byte)'O', (byte)'D', (byte)'E', (byte)'1', 1, 2 });
            Assert.Equal(SinDecodeFile.ErrData, codec.Decrypt(F("cut.PED"), F("b.doc"), "p"));
        }

        [Fact]
        public void AdminGetsTheStoredPassword()
        {
            Plain();
            new SinDecodeFile().Encrypt(F("a.doc"), F("a.doc.PED"), "kept");
            string told = null;
            // With an empty destination and password and Admin set, Decrypt returns 0 and passes
            // the password stored in the file to the callback.
            Assert.Equal(0, new SinDecodeFile { Admin = p => told = p }.Decrypt(F("a.doc.PED"), "", ""));
            Assert.Equal("kept", told);
        }

        private string SPTest(params string[] args)
        {
            // Console output is captured while Main runs and restored in finally, even if Main
            // throws.
            var output = new StringWriter();
            TextWriter old = Console.Out;
            Console.SetOut(output);
            try { global::DaldaVex.Test.DecodeTest.Main(args); }
            finally { Console.SetOut(old); }
            return output.ToString();
        }

        [Fact]
        public void SPTestCommandLines()
        {
            byte[] data = Plain();
            // A leading + encrypts and a leading - decrypts, in upper or lower case alike.
            Assert.Contains("Finished.", SPTest("+r", F("a.doc"), F("a.PED"), "pw"));
            Assert.Contains("Finished.", SPTest("-R", F("a.PED"), F("b.doc"), "pw"));
            Assert.Equal(data, File.ReadAllBytes(F("b.doc")));
            // A wrong password prints the numeric return code, and a plain file is reported as not
            // encrypted.
            Assert.Contains("ret = 3", SPTest("-r", F("a.PED"), F("c.doc"), "bad"));
            Assert.Contains("is not a encryption file", SPTest("-r", F("a.doc"), F("c.doc"), "pw"));
            // With no destination or password, -r prints the stored password and +r prints the
            // usage text.
            Assert.Contains("password is \"pw\"", SPTest("-r", F("a.PED")));
            Assert.Contains("SPTest +R SourceFile", SPTest("+r", F("a.doc")));
        }
    }
}
