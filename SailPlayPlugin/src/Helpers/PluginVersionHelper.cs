/*
 * Downloads a project's version text for a release type and strips whitespace and braces from it.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using RestSharp;

namespace SailPlayPlugin.Helpers
{
    public static class PluginVersionHelper
    {
        public static string GetLastVersion(string uri, string projectName, string releaseType)
        {
            return GetLastVersion(new Uri(uri), projectName, releaseType);
        }

        public static string GetLastVersion(Uri uri, string projectName, string releaseType)
        {
            var client = new RestClient(uri);
            // The path is relative to uri, as projectName/plugin/releaseType/version.
            var request = new RestRequest($"{projectName}/plugin/{releaseType}/version");
            var response = Encoding.UTF8.GetString(client.DownloadData(request));
            // Removes every whitespace character and brace, so "{ 1.2.3 }" becomes "1.2.3".
            response = Regex.Replace(response, @"(([\s{}])*)", "");
            return response;
        }
    }
}
