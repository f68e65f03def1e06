/*
 * Exception type that carries only a message, passed to Exception.
 */
using System;
using Newtonsoft.Json;
using System.Web;
using System.Security.Cryptography;

public class NoLogException : Exception
{
    public NoLogException(String msg) : base(msg) { }
}
