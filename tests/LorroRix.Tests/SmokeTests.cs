namespace LorroRix.Tests;
