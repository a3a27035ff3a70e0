# Stand-in for the Ruby server's start script (not in this repo). On "start" it spawns the processes
# that the service's monitor looks for, labelled in ELY_ATS_PROCESS_UNIQUE_KEY, and runs until killed.
exit unless ARGV[0] == "start"
config = File.read("ElysiumTransServerService.exe.config")
port, num = %w[balancerMemberStartPort balancerMemberNum].map { |key| config[/"#{key}" value="(\d+)"/, 1].to_i }
labels = ["Kloggr"] * 2 + (0...num).flat_map { |i| ["Rails #{port + i}"] * 3 }
labels.each { |label| spawn({ "ELY_ATS_PROCESS_UNIQUE_KEY" => label }, ["ruby", "ruby.exe"], "-e", "sleep") }
2.times { spawn({ "ELY_ATS_PROCESS_UNIQUE_KEY" => "Apache" }, ["ruby", "httpd.exe"], "-e", "sleep") }
sleep
