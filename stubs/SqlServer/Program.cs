Console.WriteLine(typeof(SQLitePCL.raw).Assembly.FullName);
