/*
 * Loads an HTML template and an XML data file as XML documents, gives the template to a merge
 * controller and passes the data's root element to its merge, then prints the merged result and
 * saves it to a report file in the working directory. Any failure along the way is caught and
 * printed with its stack trace.
 */
using System;
using System.Xml;
using System.IO;
using CalmeMex;


namespace testMIRORIASimpleMerge
{
    class Program
    {
        static void Main(string[] args)
        {
            XmlDocument tokenDoc = new XmlDocument();
            XmlDocument dataDoc = new XmlDocument();

            try
            {
                // Loading HTML through XmlDocument means the template must be well-formed XML, or
                // Load throws and control jumps to the catch.
                tokenDoc.Load("ProjectStatusTemplate.html");
                Console.WriteLine("Loaded Template, Doc element Tag Name: " + tokenDoc.DocumentElement.LocalName);
                dataDoc.Load("ProjectStatusData.xml");
                Console.WriteLine("Loaded Data, Doc element Tag Name: " + dataDoc.DocumentElement.LocalName);

                MergeControl myMainMerger = new MergeControl(tokenDoc);
                Console.WriteLine("Have instantiated the Merge Controller object");

                XmlDocument mergedDocument = myMainMerger.DoMerge(dataDoc.DocumentElement);
                Console.WriteLine("Merged Data");
                Console.WriteLine("-=-=-=-=-=-");
                Console.WriteLine(mergedDocument.OuterXml);

                string resultFileName = @"ProjectStatusReprt.html";
                if (File.Exists(resultFileName))
                    File.Delete(resultFileName);
                mergedDocument.Save(resultFileName);
              

            }
            catch (Exception Ex)
            {
                Console.WriteLine("Unexpected Excption!");
                Console.WriteLine(Ex.Message);
                Console.WriteLine("------------------------------------");
                Console.WriteLine(Ex.StackTrace);
            }
            finally
            {
                // Runs whether or not the merge succeeded, so the output always ends with a
                // separator.
                Console.WriteLine("------------------------------------");
            }
        }
    }
}
