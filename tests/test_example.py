#!/usr/bin/env python3
"""Starts the example with start.sh on loopback ports and drives Login.aspx over HTTP as a browser does."""
import html, http.client, os, re, signal, subprocess, sys, time, urllib.parse

ROOT = os.path.dirname(os.path.dirname(os.path.abspath(__file__)))
RUN = os.path.join(ROOT, "obj", "example")
PORT = 18080
HOST_LOG = os.path.join(ROOT, "obj", "example-host.log")


def request(path, fields=None):
    conn = http.client.HTTPConnection("127.0.0.1", PORT, timeout=120)
    body = fields and urllib.parse.urlencode(fields)
    conn.request("POST" if fields else "GET", path, body,
                 {"Content-Type": "application/x-www-form-urlencoded"} if fields else {})
    response = conn.getresponse()
    return response.status, response.getheader("Location"), response.read().decode()


def options(page):
    """(selected, value, text) for each option of the destination list."""
    return [(bool(s), html.unescape(v), t) for s, v, t in
            re.findall(r'<option( selected="selected")? value="([^"]*)">([^<]*)</option>', page)]


def selected(page):
    return [text for chosen, _, text in options(page) if chosen]


def login(query, user, choice=None):
    """GETs the page, then posts its form back with the user, the chosen item and the Login button."""
    page = request("/Login.aspx" + query)[2]
    fields = {n: html.unescape(v) for n, v in
              re.findall(r'name="(__VIEWSTATE|__EVENTVALIDATION)" id="\w+" value="([^"]*)"', page)}
    fields[re.search(r'<input type="text" name="([^"]+)"', page).group(1)] = user
    fields[re.search(r'<input type="password" name="([^"]+)"', page).group(1)] = "secret"
    fields[re.search(r'<select name="([^"]+)"', page).group(1)] = next(
        v for s, v, t in options(page) if t == choice or (choice is None and s))
    fields[re.search(r'<input type="submit" name="([^"]+)" value="Login"', page).group(1)] = "Login"
    return request("/Login.aspx", fields)


def test_page_shows_the_form():
    page = request("/Login.aspx")[2]
    assert "<span>Username: </span><input type=\"text\"" in page, page
    assert "<span>Password: </span><input type=\"password\"" in page, page
    assert [t for _, _, t in options(page)] == [
        "Admin Dashboard", "Add News", "Add Photos", "Add Audio", "Add Video"], page
    assert '<input type="submit"' in page and 'value="Login"' in page, page


def test_destination_selects_its_item():
    assert selected(request("/Login.aspx")[2]) == ["Admin Dashboard"]
    assert selected(request("/Login.aspx?dest=Admin/AdminNews.aspx")[2]) == ["Add News"]
    assert selected(request("/Login.aspx?dest=Admin/Nowhere.aspx")[2]) == ["Admin Dashboard"]
    time.sleep(1)
    assert "This value is not in the list." in open(HOST_LOG).read()


def test_login_redirects_to_chosen_page():
    status, location, _ = login("", "alice", "Add Audio")
    assert status == 302 and location.endswith("/Admin/AdminAudio.aspx"), (status, location)


def test_login_raises_user_authenticated():
    status, location, body = login("?dest=Admin/AdminNews.aspx", "bob")
    assert status == 302 and location.endswith("/Admin/AdminNews.aspx"), (status, location)
    assert "Welcome, bob." in body, body


def main():
    for name in ("nginx.pid", "host.pid"):
        if os.path.exists(os.path.join(RUN, name)):
            os.remove(os.path.join(RUN, name))
    os.makedirs(os.path.dirname(HOST_LOG), exist_ok=True)
    env = dict(os.environ, PORT=str(PORT), FASTCGI_PORT="19000")
    start = subprocess.Popen(["bash", os.path.join(ROOT, "start.sh")], env=env,
                             stdout=open(HOST_LOG, "w"), stderr=subprocess.STDOUT)
    passed = failed = 0
    try:
        deadline = time.time() + 300
        while start.poll() is None and time.time() < deadline:
            try:
                if request("/Login.aspx")[0] == 200:
                    break
            except OSError:
                pass
            time.sleep(1)
        for name, test in sorted(globals().items()):
            if name.startswith("test_"):
                try:
                    test()
                    passed += 1
                    print("PASS", name)
                except Exception as error:
                    failed += 1
                    print("FAIL", name, repr(error)[:2000])
    finally:
        for name in ("nginx.pid", "host.pid"):
            try:
                os.kill(int(open(os.path.join(RUN, name)).read()), signal.SIGTERM)
            except OSError:
                pass
        start.wait(30)
    if failed:
        print(open(HOST_LOG).read())
    print(f"{passed} passed, {failed} failed")
    sys.exit(1 if failed or not passed else 0)


main()
