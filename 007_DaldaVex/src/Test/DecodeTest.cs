/*
 * Console entry point that encrypts or decrypts a file with SinDecodeFile. The first argument,
 * "+r" or "-r" in any letter case, selects the action. Any other first argument, or no argument at
 * all, prints nothing.
 */
using System;
using DaldaVex.Common ;

namespace DaldaVex.Test
{
	public class DecodeTest
	{
		/// <summary>
		/// Registered as the Admin callback in the two-argument decrypt path; it prints the string
		/// it is given.
		/// </summary>
		public static void GetFactPassword(string strPassword )
		{
			Console.WriteLine(@"You may not use this function as well , please learn by heart and  the right password is ""{0}""",strPassword);
		}

		public static void Main(string[] strArgs)
		{
			if( strArgs.Length > 0)
			{
				string strAction = strArgs[0].ToLower();
				if( strAction.Equals("-r") || strAction.Equals("+r") )
				{
					DecodeFile df;
					long ret ;
					// Encryption needs exactly four arguments: action, source, destination and
					// password. Any other count prints the usage lines.
					if( strAction.Equals("+r") )
					{
						// encrypt 
						if( strArgs.Length == 4 )
						{
							df = new SinDecodeFile();
							ret = df.Encrypt( strArgs[1] , strArgs[2] , strArgs[3] );
							if( ret != SinDecodeFile.OK )
							{
								Console.WriteLine("Error occurred , ret = {0}." , ret );
								return ;
							}
							Console.WriteLine("Finished.");
							return ;
						}
						else
						{
							Console.WriteLine("SPTest +R SourceFile [,DestFile , Password]");
							Console.WriteLine("SPTest -R SourceFile , DestFile , Password");
							return ;
						}
					}
					else if( strAction.Equals("-r") )
					{
						SinDecodeFile df2 = new SinDecodeFile();
						// decrypt
						if( strArgs.Length == 4 || strArgs.Length == 2 )
						{
							// With only a source, the Admin callback is set, and Decrypt gets an
							// empty destination and password.
							if( strArgs.Length == 2 )
							{
								df2.Admin = new SinDecodeFile.AdminCallBack( GetFactPassword );
								if( df2.IsEncryptFile( strArgs[1]) )
								{
									df2.Decrypt( strArgs[1], "" , ""  ) ;
								}
								else
									Console.WriteLine("{0} is not a encryption file." , strArgs[1]);
								return ;
							}
							else
							{
								if( df2.IsEncryptFile( strArgs[1]) )
								{
									// A result other than SinDecodeFile.OK is printed and ends the
									// run.
									ret = df2.Decrypt( strArgs[1] , strArgs[2] , strArgs[3] ) ;
									if( ret != SinDecodeFile.OK )
									{
										Console.WriteLine("Error occurred , ret = {0}." , ret );
										return ;
									}
									Console.WriteLine("Finished.");
									return ;
								}
								else
									Console.WriteLine("{0} is not a encryption file." , strArgs[1]);
							}

						}
						else
						{
							// Reached when "-r" has an argument count other than 2 or 4.
							Console.WriteLine("SPTest +R SourceFile [,DestFile , Password]");
							Console.WriteLine("SPTest -R SourceFile , DestFile , Password");
						}
					}
				}
			}
		}
	}
}
