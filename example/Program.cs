/*
 * Drives TibcoPI from the command line: the first argument is a server ID and each later one a
 * text, which goes through newAFValue, getBlobValueStr and both Base64 helpers before the ID is
 * handed to removeCon and removeAFCon.
 */
using System;
using OSIsoft.AF;
using OSIsoft.AF.Asset;
using OSIsoft.AF.Time;

// Does the integration host's part: calls TibcoPI for a server ID and each text given.
// Usage: dotnet run --project example -- SERVER TEXT...
if (args.Length == 0)
{
    Console.WriteLine("usage: dotnet run --project example -- SERVER TEXT...");
    return;
}

PISystem piServer = new PISystem();
// Printed without and then with a default database, to show whether the check depends on it.
Console.WriteLine("isAFConnected: " + TibcoPI.isAFConnected(piServer));
piServer.Databases.DefaultDatabase = new AFDatabase();
Console.WriteLine("isAFConnected with a default database: " + TibcoPI.isAFConnected(piServer));

// Starts at 1 because args[0] is the server ID, not a text.
for (int i = 1; i < args.Length; i++)
{
    string text = args[i];
    AFValue textValue = TibcoPI.newAFValue(text, new AFTime(), 0);
    AFValue blobValue = TibcoPI.newAFValue(text, new AFTime(), 1);
    Console.WriteLine();
    Console.WriteLine("newAFValue(\"" + text + "\", isBlob 0).Value: " + textValue.Value);
    Console.WriteLine("newAFValue(\"" + text + "\", isBlob 1): " + ((byte[])blobValue.Value).Length + " bytes, getBlobValueStr: " + TibcoPI.getBlobValueStr(blobValue));
    Console.WriteLine("getBlobValueStr of the text value: " + (TibcoPI.getBlobValueStr(textValue) ?? "null"));
    Console.WriteLine("EncodeBase64: " + TibcoPI.EncodeBase64(text));
    Console.WriteLine("s_DecodeBase64: " + TibcoPI.s_DecodeBase64(text));
}

TibcoPI.removeCon(args[0]);
TibcoPI.removeAFCon(args[0]);
Console.WriteLine();
Console.WriteLine("removeCon and removeAFCon: " + args[0] + " forgotten");
